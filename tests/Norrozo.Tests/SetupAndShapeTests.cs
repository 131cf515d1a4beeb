/*
 * Checks that RunnerKernel writes a missing setup file with default values and reads back values
 * it saved. It also checks that FilesManagement returns written text unchanged and that Shape
 * loads an image from a path that uses a backslash. Each file test uses a fresh random temp name,
 * so it never starts from an existing file.
 */
using System.Drawing;
using System.IO;
using Norrozo;
using Xunit;

namespace Norrozo.Tests
{
    public class SetupAndShapeTests
    {
        [Fact]
        public void MissingSetupIsWrittenWithDefaultsAndReadBack()
        {
            string cfg = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            RunnerKernel engine = new RunnerKernel();
            // Non-default values are set before LoadSetup. Afterwards they must read "it", "Km/h",
            // 0 and 10, which shows that loading a missing file resets them to defaults and
            // creates the file.
            engine.Lingua = "en";
            engine.UnitaDiMisura = "Mph";
            engine.BorgMin = 6;
            engine.BorgMax = 20;

            engine.LoadSetup(cfg);

            Assert.True(File.Exists(cfg));
            Assert.Equal("it", engine.Lingua);
            Assert.Equal("Km/h", engine.UnitaDiMisura);
            Assert.Equal(0, engine.BorgMin);
            Assert.Equal(10, engine.BorgMax);
        }

        [Fact]
        public void SavedSetupKeepsChangedValues()
        {
            string cfg = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            RunnerKernel engine = new RunnerKernel();
            // Loading first writes a default file. The values changed afterwards, the password
            // among them, must survive SaveSetup and a load into a new engine.
            engine.LoadSetup(cfg);
            engine.Lingua = "en";
            engine.UnitaDiMisura = "Mph";
            engine.BorgMin = 6;
            engine.BorgMax = 20;
            engine.SetupPassword = "1234";
            engine.SaveSetup(cfg);

            RunnerKernel reloaded = new RunnerKernel();
            reloaded.LoadSetup(cfg);

            Assert.Equal("en", reloaded.Lingua);
            Assert.Equal("Mph", reloaded.UnitaDiMisura);
            Assert.Equal(6, reloaded.BorgMin);
            Assert.Equal(20, reloaded.BorgMax);
            Assert.Equal("1234", reloaded.SetupPassword);
        }

        [Fact]
        public void WrittenFileIsReadBackUnchanged()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The accented letters, '+' and ';' would come back changed if writing and reading
            // used different encodings.
            string content = "Niccolò Pèrez;+39 02 1234;1+1\n";

            FilesManagement.WriteContentAsFile(path, content);

            Assert.Equal(content, FilesManagement.ContentOfFile(path));
        }

        [Fact]
        public void ShapeLoadsImageFromWindowsStylePath()
        {
            using (Bitmap bitmap = new Bitmap(5, 3))
            {
                // The image is saved to the current directory, and SetImage below reaches it with
                // a relative path.
                bitmap.Save("probe-image.png", System.Drawing.Imaging.ImageFormat.Png);
            }
            Shape shape = new Shape();

            shape.SetImage(@".\probe-image.png");

            // Image is a non-public instance field, so it is read through reflection. The 5 by 3
            // size proves the file was loaded.
            Image image = (Image)typeof(Shape).GetField("Image", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(shape);
            Assert.Equal(new Size(5, 3), image.Size);
        }
    }
}
