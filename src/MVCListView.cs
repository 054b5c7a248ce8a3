/*
 * Shows one level of a hierarchical list from DataSource, reusing pooled item views. UpdateList
 * configures the header and grows the pool to the item count. It then activates, orders and
 * configures the first count views and hides the rest. Clicks on items shallower than maxDepth
 * open them as the new level; other clicks raise OnItemSelectedEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MVCListView : MonoBehaviour
{
	public MVCListItemView itemPrefab;
	public RectTransform content;
	public ScrollRect scrollRect;
	public MVCListHeaderView HeaderView;
	// Items shallower than this open their children; items at this depth are selected.
	public int maxDepth = 1;

	private readonly List<MVCListItemView> items = new List<MVCListItemView>();

	public IListViewDataSource DataSource { get; set; }
	public IndexPath CurrentIndexPath { get; private set; } = IndexPath.TopLevel;
	public IReadOnlyList<MVCListItemView> Items => items;

	public event Action<IndexPath> OnItemSelectedEvent;

	public void UpdateList()
	{
		UpdateList(CurrentIndexPath);
	}

	public void UpdateList(IndexPath index)
	{
		CurrentIndexPath = index;
		if (HeaderView != null)
		{
			DataSource.ConfigureHeaderView(index, HeaderView);
		}
		int count = DataSource.GetNumberOfItems(index);
		// The pool only grows; when a level has fewer items, the extra views are hidden, not
		// destroyed.
		while (items.Count < count)
		{
			MVCListItemView item = Instantiate(itemPrefab, content);
			// Each view is subscribed once, when it is created, so reusing it never adds a second
			// handler.
			item.OnClickItem += OnClickItem;
			items.Add(item);
		}
		// When the header sits inside content, items go after it: with the header at sibling index
		// 0, item 0 goes to index 1.
		int offset = HeaderView != null && HeaderView.transform.parent == content ? HeaderView.transform.GetSiblingIndex() + 1 : 0;
		for (int i = 0; i < items.Count; i++)
		{
			MVCListItemView item = items[i];
			item.gameObject.SetActive(i < count);
			if (i < count)
			{
				item.IndexPath = index.Append(i);
				item.SetSiblingIndex(offset + i);
				DataSource.ConfigureListItemView(item.IndexPath, item);
			}
		}
	}

	private void OnClickItem(IndexPath index)
	{
		if (index.depth < maxDepth)
		{
			UpdateList(index);
		}
		else
		{
			OnItemSelectedEvent?.Invoke(index);
		}
	}
}
