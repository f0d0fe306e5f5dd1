/// <summary>
/// Five merge methods; AddChange is 0, the default.
/// </summary>
public enum MergeMethod
{
	AddChange,
	Max,
	Min,
	Newest,
	Oldest
}
