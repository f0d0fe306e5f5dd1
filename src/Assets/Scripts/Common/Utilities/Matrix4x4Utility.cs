/*
 * Reads the translation from a transform matrix's last column, and the rotation from its z
 * (forward) and y (up) columns.
 */
using UnityEngine;

public static class Matrix4x4Utility
{
	public static Vector3 GetPosition(this Matrix4x4 matrix)
	{
		return new Vector3(matrix.m03, matrix.m13, matrix.m23);
	}

	public static Quaternion GetRotation(this Matrix4x4 matrix)
	{
		return Quaternion.LookRotation(matrix.GetColumn(2), matrix.GetColumn(1));
	}
}
