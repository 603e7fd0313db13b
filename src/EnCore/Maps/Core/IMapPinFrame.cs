using System.ComponentModel;

namespace EnCore.Maps.Core
{
	/// <summary>
	/// An item that the map shows as a pin.
	/// </summary>
	public interface IMapPinFrame : INotifyPropertyChanged
	{
		Location Location { get; }
		string Title { get; }
	}
}
