using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using TabletProject;
using Xunit;

namespace Tests
{
    public class StrokePlaybackSaverTests
    {
        // Load of a .spf file: a file that holds anything but a session's strokes is refused
        // before it is built. (A whole session can't be read back here: StrokeInfo needs WPF.)
        [Fact]
        public void PlaybackFileHoldingAnotherTypeIsRefused()
        {
            string fileName = Path.GetTempFileName();
            try
            {
                using (FileStream stream = new FileStream(fileName, FileMode.Create))
                {
                    new BinaryFormatter().Serialize(stream, new List<string> { "not a session" });
                }
                Assert.Throws<SerializationException>(() => new StrokePlaybackSaver(fileName, null).Deserialize());
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}
