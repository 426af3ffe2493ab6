namespace UnityEngine.UI
{
    /// <summary>
    /// An Image with an extra size, extend, that Lua reads and writes.
    /// </summary>
    public class ExtendImage : Image
    {
        public Vector2 extend;
    }
}
