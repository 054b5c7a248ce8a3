/// <summary>
/// Supplies a list view with item counts and configures its items and headers by index path.
/// </summary>
public interface IListViewDataSource
{
	int GetNumberOfItems(IndexPath index);
	void ConfigureListItemView(IndexPath index, MVCListItemView itemView);
	void ConfigureHeaderView(IndexPath index, MVCListHeaderView itemView);
}
