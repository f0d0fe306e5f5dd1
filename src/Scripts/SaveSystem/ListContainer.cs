/*
 * Wraps a List in a field so JsonUtility can serialise it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ListContainer<T>
{
	public List<T> list;

	public ListContainer()
	{
		list = new List<T>();
	}

	public ListContainer(List<T> list)
	{
		this.list = list;
	}
}
