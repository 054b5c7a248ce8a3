/*
 * A replay file's path paired with its size in bytes.
 */
namespace ReplayEditor
{
    public class ReplayFileInfo
    {
        public string filePath;
        public long byteSize;
    }
}
