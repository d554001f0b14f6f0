/*
 * Unit tests pin down the serial-link protocol helpers: ATSWP frame packing and unpacking, the
 * stateful StreamAnalyser that cuts frames out of a byte stream, the port text box key filter, and
 * config loading. Each test checks exact bytes or return values, so a change to framing or
 * validation rules shows up here first.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace SwitchRME.Tests
{
    public class ProtocolTests : WorkDirTest
    {
        [Fact]
        public void Atswp00_EscapesDelimiters_AndUnpacksOnlyAConsistentFrame()
        {
            byte[] data = { 0x01, 0xC0, 0xC1, 0xC3, 0x02 };
            byte[] frame = ATSWP.PackToATSWP_00(data);
            // Frame layout traced: C0 start, type 00, payload length 00 05, total frame length 00
            // 0F (15 bytes), escaped payload, C1 end; each C0, C1 or C3 in the data becomes C3
            // followed by E0, E1 or E3.
            Assert.Equal(new byte[] { 0xC0, 0x00, 0x00, 0x05, 0x00, 0x0F, 0x01, 0xC3, 0xE0, 0xC3, 0xE1, 0xC3, 0xE3, 0x02, 0xC1 }, frame);
            byte type;
            Assert.Equal(data, ATSWP.UnpackFromATSWP(frame, out type));
            Assert.Equal(0x00, type);

            byte[] wrongTotal = (byte[])frame.Clone();
            // Index 5 is the low byte of the total-length field; a mismatch yields null and type
            // 0xFF.
            wrongTotal[5]++;
            Assert.Null(ATSWP.UnpackFromATSWP(wrongTotal, out type));
            Assert.Equal(0xFF, type);
            byte[] wrongPayload = (byte[])frame.Clone();
            // Index 3 is the low byte of the payload-length field.
            wrongPayload[3]--;
            Assert.Null(ATSWP.UnpackFromATSWP(wrongPayload, out type));
            Assert.Null(ATSWP.UnpackFromATSWP(frame.Take(frame.Length - 1).ToArray(), out type));
        }

        [Fact]
        public void AtswpC6_QueryUnpacksToTheId_ReplyIsNotAQuery()
        {
            // Here 00 09 is the total frame length, and the byte after it is 00.
            byte[] query = new byte[] { 0xC0, 0xC6, 0x00, 0x09, 0x00 }.Concat(Encoding.ASCII.GetBytes("AB\n")).Concat(new byte[] { 0xC1 }).ToArray();
            byte type;
            Assert.Equal("AB\n", Encoding.ASCII.GetString(ATSWP.UnpackFromATSWP(query, out type)));
            Assert.Equal(0xC6, type);
            Assert.Equal(new byte[] { 0xC0, 0xC6, 0x00, 0x09, 0x01, 0x41, 0x42, 0x0A, 0xC1 }, ATSWP.PackToATSWP_C6A("AB"));
            // The packed frame differs from the query only by 01 in that byte, and unpacking
            // rejects it.
            Assert.Null(ATSWP.UnpackFromATSWP(ATSWP.PackToATSWP_C6A("AB"), out type));
        }

        [Fact]
        public void StreamAnalyser_JoinsSplitFrames_DropsJunkAndRestartsOnC0()
        {
            StreamAnalyser analyser = new StreamAnalyser();
            // The leading 55 is dropped and the open C0 00 01 stays buffered across calls, so
            // nothing comes out yet.
            Assert.Empty(analyser.AnalyseATSWP(new byte[] { 0x55, 0xC0, 0x00, 0x01 }));
            // Offset 1, count 9 skip the 99; 07 between frames is dropped, and the second C0
            // discards the pending 04 and starts a new frame.
            byte[][] frames = analyser.AnalyseATSWP(new byte[] { 0x99, 0x02, 0x03, 0xC1, 0x07, 0xC0, 0x04, 0xC0, 0x05, 0xC1 }, 1, 9);
            Assert.Equal(2, frames.Length);
            Assert.Equal(new byte[] { 0xC0, 0x00, 0x01, 0x02, 0x03, 0xC1 }, frames[0]);
            Assert.Equal(new byte[] { 0xC0, 0x05, 0xC1 }, frames[1]);

            byte[] tooLong = new byte[1100];
            tooLong[0] = 0xC0;
            tooLong[tooLong.Length - 1] = 0xC1;
            // A C0…C1 span this long is dropped rather than returned.
            Assert.Empty(analyser.AnalyseATSWP(tooLong));
        }

        [Fact]
        public void PortTextBoxKeyPress_LetsThroughOnlyWhatKeepsAUshort()
        {
            using (TextBox textBox = new TextBox())
            {
                textBox.Text = "6553";
                textBox.SelectionStart = 4;
                // True means the key is blocked: 65535 still fits a ushort, while 65536 does not.
                Assert.False(ControlHandler.PortTextBoxKeyPress(textBox, '5'));
                Assert.True(ControlHandler.PortTextBoxKeyPress(textBox, '6'));
                Assert.True(ControlHandler.PortTextBoxKeyPress(textBox, 'a'));
                Assert.False(ControlHandler.PortTextBoxKeyPress(textBox, '\b'));
                textBox.Text = "99999";
                textBox.SelectAll();
                // With everything selected, the key replaces the text, so "1" is judged, not
                // "999991".
                Assert.False(ControlHandler.PortTextBoxKeyPress(textBox, '1'));
            }
        }

        [Fact]
        public void ReadConfig_MissingFileGivesNothing_ABrokenEntryEndsReading()
        {
            // No config.xml exists yet, so an empty result comes back.
            Assert.Empty(ConfigLoader.ReadConfig());
            string socket = "<socket role=\"Server\" ip=\"127.0.0.1\" sockPort=\"1\" atswpEnable=\"False\" selfId=\"\" modemId=\"\" />";
            string links = "<soft>" + socket + "</soft><basic>" + socket + "</basic><reserve>";
            File.WriteAllText("config.xml", "<config><dl label=\"good\" startMode=\"0\">" + links + socket + "</reserve></dl>"
                + "<dl label=\"broken\" startMode=\"0\">" + links + "<serial portName=\"COM1\" /></reserve></dl></config>");
            // Reading the config resets passHash to an empty string.
            AppModel.Instance.passHash = "stale";
            Assert.Equal("good", ConfigLoader.ReadConfig().Single().label);
            Assert.Equal("", AppModel.Instance.passHash);
        }
    }
}
