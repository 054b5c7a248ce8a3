/*
 * Base classes for menu entries: shared id, label and sort data with empty hooks, plus a typed UI
 * component released through Addressables.
 */
using UnityEngine.AddressableAssets;

public abstract class MenuPageItem<S> : MenuPageItemBase where S : UnityEngine.Component
{
    public S selectable;

    public override void Release()
    {
        base.Release();

        Addressables.ReleaseInstance(selectable.gameObject);
    }
}

public abstract class MenuPageItemBase : UnityEngine.MonoBehaviour
{
    public string id;
    public string label;
    public bool localize = true;

    public int sortingOrder;

    public virtual void UpdateItem()
    {

    }

    public virtual void Release()
    {

    }
}
