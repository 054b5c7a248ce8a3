/// <summary>
/// A list item view used as the list header, adding nothing to its base.
/// </summary>
public class MVCListHeaderView : MVCListItemView
{
}
