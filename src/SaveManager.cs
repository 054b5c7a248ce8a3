using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

public class SaveManager : MonoBehaviourSingleton<SaveManager>
{
    public string mapEditsFolder;

    public string MapEditsFolder => string.IsNullOrEmpty(mapEditsFolder) ? Path.Combine(Application.persistentDataPath, "Map Edits") : mapEditsFolder;

    public async Task DeleteFile(string path)
    {
        await Task.Run(() => File.Delete(path));
    }

    // Every saved edit is listed, the current level's first; the caller groups them by the level hash in
    // their names.
    public async Task<List<string>> GetMapEdits(string currentLevelHash)
    {
        string folder = MapEditsFolder;
        if (!Directory.Exists(folder))
        {
            return new List<string>();
        }
        string current = "MapEdit_" + currentLevelHash + "_";
        return await Task.Run(() => Directory.GetFiles(folder).OrderBy(f => !Path.GetFileName(f).StartsWith(current)).ThenBy(f => f).ToList());
    }

    public async Task<byte[]> LoadMapEdit(string path)
    {
        return await File.ReadAllBytesAsync(path);
    }

    public async Task<Texture2D> LoadModIOTexture(string path, bool mipChain, TextureFormat format)
    {
        if (!File.Exists(path))
        {
            return null;
        }
        // Like the engine's texture loads, it finishes in a later frame, never at once.
        await Task.Yield();
        byte[] data = await File.ReadAllBytesAsync(path);
        Texture2D texture = new Texture2D(2, 2, format, mipChain);
        texture.name = Path.GetFileNameWithoutExtension(path);
        return texture.LoadImage(data) ? texture : null;
    }
}
