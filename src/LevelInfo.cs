/*
 * Describes one level and, for asset-bundle levels, derives the display name and author from the
 * file name, finds a preview image beside the bundle, and loads it asynchronously through
 * SaveManager. The preview texture, the running load task and the pending callback are
 * runtime-only state shared by the load and unload methods; only the plain fields and path lists
 * go to JSON. Equality and hashing go by path, so two instances for the same file compare equal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class LevelInfo : IEquatable<LevelInfo>
{
	public string name;
	public string author;
	public int modioID;
	public string path;
	public bool isAssetBundle;
	public string hash;

	[JsonIgnore]
	public Texture2D previewImage;

	[JsonIgnore]
	private Task previewLoadingTask;

	[JsonIgnore]
	private Action<Texture2D> onPreviewLoaded;

	[JsonIgnore]
	public string FullName
	{
		get
		{
			if (!string.IsNullOrEmpty(author))
			{
				return name + " / by " + author;
			}
			return name;
		}
	}

	[JsonIgnore]
	public string id => hash;

	public List<string> previewImagePaths = new List<string>();
	public List<string> assemblyPaths = new List<string>();

	/// <summary>
	/// Preview lookup tries .png, then .jpg, then .jpeg next to the bundle and records only the
	/// first that exists; for "Park.bundle" with only "Park.jpg" on disk, the list gets "Park.jpg".
	/// </summary>
	public LevelInfo(string path, bool isAssetBundle)
	{
		this.path = path;
		this.isAssetBundle = isAssetBundle;
		ParseFilename();

		if (isAssetBundle)
		{
			string previewPath = Path.ChangeExtension(path, "png");
			if (!File.Exists(previewPath))
			{
				previewPath = Path.ChangeExtension(path, "jpg");
			}
			if (!File.Exists(previewPath))
			{
				previewPath = Path.ChangeExtension(path, "jpeg");
			}
			if (File.Exists(previewPath))
			{
				previewImagePaths.Add(previewPath);
			}
		}
	}

	public LevelInfo()
	{
	}

	/// <summary>
	/// Non-bundle levels keep their name and author untouched. The " - by " form is tried first so
	/// "Park - by X" yields name "Park" rather than "Park -". The fallback accepts " by " or
	/// "_by_", with "by" in any case. The name group is greedy, so "A by B by C" gives name "A by
	/// B" and author "C". With no match the whole file name becomes the name and the author is
	/// empty, so FullName shows the name alone.
	/// </summary>
	public void ParseFilename()
	{
		if (!isAssetBundle)
			return;

		string fileName = Path.GetFileNameWithoutExtension(path);
		Match match = Regex.Match(fileName, "^(?<name>.+)( - [Bb][Yy] )(?<author>.+)$", RegexOptions.ExplicitCapture);
		if (!match.Success)
		{
			match = Regex.Match(fileName, "^(?<name>.+)( [Bb][Yy] |_[Bb][Yy]_)(?<author>.+)$", RegexOptions.ExplicitCapture);
		}

		name = match.Success ? match.Groups["name"].Value : fileName;
		author = match.Success ? match.Groups["author"].Value : "";
	}

	public void LoadPreviewImage(Action<Texture2D> onPreviewLoaded)
	{
		this.onPreviewLoaded = onPreviewLoaded;
		// Only the latest callback is kept; a running load is reused and a finished or faulted one
		// restarted.
		if (previewLoadingTask == null || previewLoadingTask.IsCompleted)
		{
			previewLoadingTask = LoadPreviewImageTask();
		}
	}

	/// <summary>
	/// If a callback is still registered a load may be in flight, so instead of destroying now it
	/// swaps in a callback that destroys the texture and clears the state once the load delivers
	/// it; the caller's earlier callback is then never invoked.
	/// </summary>
	public void UnloadPreviewImage()
	{
		if (!isAssetBundle)
			return;

		if (onPreviewLoaded != null)
		{
			onPreviewLoaded = image =>
			{
				if (image != null && isAssetBundle)
				{
					Object.Destroy(image);
				}
				previewImage = null;
				previewLoadingTask = null;
				onPreviewLoaded = null;
			};
			return;
		}

		if (previewImage != null && isAssetBundle)
		{
			Object.Destroy(previewImage);
		}
		previewImage = null;
		previewLoadingTask = null;
	}

	/// <summary>
	/// An already loaded texture is handed straight to the callback without reloading. Otherwise
	/// the first non-empty preview path is loaded. Clearing the task at the end lets the next
	/// LoadPreviewImage call start a fresh load.
	/// </summary>
	private async Task LoadPreviewImageTask()
	{
		if (!isAssetBundle || previewImage != null)
		{
			if (previewImage != null)
			{
				onPreviewLoaded?.Invoke(previewImage);
			}
			onPreviewLoaded = null;
			return;
		}

		string imagePath = null;
		if (previewImagePaths.Count > 0)
		{
			imagePath = previewImagePaths.FirstOrDefault(p => !string.IsNullOrEmpty(p));
		}

		if (imagePath != null)
		{
			previewImage = await SaveManager.Instance.LoadModIOTexture(imagePath, false, TextureFormat.ARGB32);
		}

		if (previewImage != null)
		{
			onPreviewLoaded?.Invoke(previewImage);
		}
		onPreviewLoaded = null;
		previewLoadingTask = null;
	}

	/// <summary>
	/// Equal instances always share a path, which keeps this consistent with GetHashCode hashing
	/// the path alone.
	/// </summary>
	public bool Equals(LevelInfo other)
	{
		if (other == null)
			return false;

		if (ReferenceEquals(this, other))
			return true;

		return path.Equals(other.path) && isAssetBundle == other.isAssetBundle;
	}

	public override bool Equals(object obj)
	{
		// Objects that are not a LevelInfo fall back to reference equality.
		if (obj is LevelInfo)
		{
			return Equals((LevelInfo)obj);
		}
		return base.Equals(obj);
	}

	public override int GetHashCode()
	{
		return path.GetHashCode();
	}
}
