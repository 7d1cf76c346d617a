/*
 * Checks that SupportedTypesExtract.getType picks the format from a file name's extension,
 * ignoring case as "PHOTO.JPG" shows, and returns ERR for an unknown extension or none.
 */
using TabletProject;
using Xunit;

namespace Tests
{
    public class SupportedTypesExtractTests
    {
        // Load and Save pick the format from the chosen file's name.
        [Theory]
        [InlineData("drawing.jpg", SupportedTypes.JPG)]
        [InlineData("drawing.str", SupportedTypes.STR)]
        [InlineData("session.spf", SupportedTypes.SPF)]
        [InlineData("PHOTO.JPG", SupportedTypes.JPG)]
        [InlineData("notes.txt", SupportedTypes.ERR)]
        [InlineData("drawing", SupportedTypes.ERR)]
        public void GetTypeChoosesTheFormatByExtension(string fileName, SupportedTypes expected)
        {
            Assert.Equal(expected, SupportedTypesExtract.getType(fileName));
        }
    }
}
