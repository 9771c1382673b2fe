/// <summary>
/// Hidden strings: each id stands for itself as the placeholder "#" + id.
/// </summary>
public static class StringTable
{
	public static string Get(int id)
	{
		return "#" + id;
	}
}
