namespace ZalbeRia.TechMobile.Core.ViewModels
{
	public class WorkOrderMenuItem { 
		public string Name { get; set; }
		public int CountWorkOrders { get; set; }
		public bool DoNotShowCount { get; set; }

		/// <summary>
		/// Computed on each read, e.g. Name "Open", count 3 gives "Open (3)".
		/// </summary>
		public string Title
		{
			get {
				//allow override no population of count in menu item
				return DoNotShowCount ? $"{Name}" : $"{Name} ({CountWorkOrders})";
			}
		}
        //show by default always
		public bool IsEnabled { get; set; } = true;
	}
}
