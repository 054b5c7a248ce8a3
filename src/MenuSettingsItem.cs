/*
 * Adds delegates that read and write one typed setting.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class MenuSettingsItem<T, S> : MenuPageItem<S> where S : UnityEngine.Component
{
    public Func<T> getter;
    public Action<T> setter;
}
