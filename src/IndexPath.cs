/*
 * A path of indices into nested lists: Append returns a new, longer path, depth is the path's
 * length, and ToString gives a form like [0, 2].
 */
using System.Linq;

public class IndexPath
{
	private readonly int[] indices;

	public static IndexPath TopLevel => new IndexPath(new int[0]);

	public IndexPath(int[] indices)
	{
		this.indices = indices;
	}

	public int this[int i] => indices[i];

	public int depth => indices.Length;

	/// <summary>
	/// On an empty path such as TopLevel, the index is -1 and reading it throws.
	/// </summary>
	public int LastIndex => indices[indices.Length - 1];

	public IndexPath Append(int index)
	{
		return new IndexPath(indices.Concat(new[] { index }).ToArray());
	}

	public override string ToString()
	{
		return "[" + string.Join(", ", indices) + "]";
	}
}
