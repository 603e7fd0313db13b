namespace EnCore.Bindings
{
	/// <summary>
	/// The view-model of one item of a list or map.
	/// </summary>
	public interface IItemVM
	{
	}
}
