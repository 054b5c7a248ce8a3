/*
 * An empty serializable type with no fields.
 */
using System;

[Serializable]
public class SelectionWheelConfig
{
}
