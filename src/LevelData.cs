using System;

namespace PlatformerStarter
{
    /// <summary>
    /// One level of a level menu: whether it is open, the best time in seconds and the data
    /// blocks found. Saved with XmlSerializer.
    /// </summary>
    public class LevelData
    {
        public int Id { get; set; }

        public bool Available { get; set; }

        public float Time { get; set; }

        public int DataBlocks { get; set; }

        public string LevelName { get; set; }
    }
}
