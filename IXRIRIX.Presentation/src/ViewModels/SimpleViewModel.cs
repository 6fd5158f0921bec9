/*
 * Generic view model pairing an id and a title with arbitrary data. ToString returns Title.
 */
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.ViewModels
{
	public class SimpleViewModel : ViewModel
	{
		public string Title { get; }
		public object Data { get; }

		public SimpleViewModel(string id, string title, object data)
		{
			Id = id;
			Title = title;
			Data = data;
		}

		public override string ToString()
		{
			return Title;
		}
	}
}
