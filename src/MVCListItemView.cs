/*
 * A list item button that holds an index path and a set of named object references, and raises
 * events carrying that path when it is clicked, selected or deselected.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MVCListItemView : MenuButton
{
    public List<ObjectReference> References;
    /// <summary>
    /// Built on first read of ReferenceDict; if References has duplicate keys, ToDictionary throws.
    /// </summary>
    Dictionary<string, Object> _referenceDict;
    public IndexPath IndexPath { get; set; }
    public bool Dirty { get; set; }
    public Dictionary<string, Object> ReferenceDict
    {
        get
        {
            if (_referenceDict == null)
            {
                _referenceDict = References.ToDictionary(r => r.Key, r => r.Value);
            }
            return _referenceDict;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Clearing here makes the next access rebuild the lookup from References.
        _referenceDict = null;
    }

    public T GetObject<T>(string key) where T : Object
    {
        if (!ReferenceDict.ContainsKey(key))
        {
            return null;
        }

        // The "as" cast returns null when the stored object is not a T, just as a missing key
        // does.
        return ReferenceDict[key] as T;
    }

    public virtual void SetSiblingIndex(int i)
    {
        // The hierarchy is moved only when the item is not already at index i.
        if (i != transform.GetSiblingIndex())
        {
            transform.SetSiblingIndex(i);
        }
    }

    public event System.Action<IndexPath> OnClickItem;
    protected override void OnClicked()
    {
        base.OnClicked();
        // Listeners get the IndexPath as it is at click time, so it must be kept current.
        OnClickItem?.Invoke(IndexPath);
    }

    public event System.Action<IndexPath> OnHighlighted;
    public override void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
    {
        base.OnSelect(eventData);
        OnHighlighted?.Invoke(IndexPath);
    }

    public event System.Action<IndexPath> OnUnHighlightedItem;
    public override void OnDeselect(UnityEngine.EventSystems.BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        OnUnHighlightedItem?.Invoke(IndexPath);
    }
}
