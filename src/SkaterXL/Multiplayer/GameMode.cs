/*
 * Base of game modes. Each mode names itself, by default with its runtime type name, and supplies
 * default settings as a list of named, typed fields whose values render as text.
 */
using System.Collections.Generic;

namespace SkaterXL.Multiplayer
{
	public abstract class GameMode
	{
		public virtual string Name => GetType().Name;

		public abstract Settings GetDefaultSettings();

		public class Settings
		{
			public List<SettingFieldBase> fields = new List<SettingFieldBase>();

			public abstract class SettingFieldBase
			{
				public string name;

				public abstract string ValueText { get; }
			}

			public class SettingField<T> : SettingFieldBase
			{
				public T value;

				public SettingField(string name, T value)
				{
					this.name = name;
					this.value = value;
				}

				public override string ValueText => value?.ToString();
			}
		}
	}
}
