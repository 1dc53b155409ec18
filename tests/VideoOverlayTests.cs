/*
 * Checks the SVG that VideoOverlay produces by parsing it as XML and comparing attribute strings
 * and text contents. Each test starts from the full state of State(), changes a few fields and
 * renders at 1280x720, except where it sets a new frame size afterwards. Shapes returns elements
 * in document order, so tests that index lines or circles depend on the order in which the overlay
 * draws them.
 */
using System.Linq;
using System.Xml.Linq;
using PririTix.gst_player;
using Xunit;

namespace tests
{
    public class VideoOverlayTests
    {
        /// <summary>
        /// Overlay elements live in this namespace, so Descendants finds them only with it.
        /// </summary>
        static readonly XNamespace svg = "http://www.w3.org/2000/svg";

        static OverlayState State() => new OverlayState
        {
            uavRoll = 0, uavPitch = 0, uavYaw = 270.5f, uavAlt = 123.4f, uavAirspeed = 18.2f,
            uavLat = 46.05512, uavLon = 14.50612, uavBatVoltage = 16.2f, uavBatRemaining = 78, uavDistanceToHome = 850,
            targetLat = 46.0601, targetLon = 14.5102, trackerX = 800, trackerY = 300,
            roll = 30, pitch = -10, fov = 45.5f, cameraMode = "day", recording = true
        };

        static XElement Render(VideoOverlay videoOverlay, OverlayState state, bool drawHUD = true)
        {
            // Removes a leading U+FEFF before parsing, so the parser starts at the root element.
            return XDocument.Parse(videoOverlay.GetSvgOverlayData(state, drawHUD).TrimStart('\uFEFF')).Root;
        }

        static XElement Render(OverlayState state, bool drawHUD = true)
        {
            VideoOverlay videoOverlay = new VideoOverlay();
            videoOverlay.SetOverlayResolution(1280, 720);
            return Render(videoOverlay, state, drawHUD);
        }

        static string[] Texts(XElement document) => document.Descendants(svg + "text").Select(t => t.Value).ToArray();

        /// <summary>
        /// A missing attribute casts to null, which string.Join writes as an empty string.
        /// </summary>
        static string Attributes(XElement element, params string[] names) => string.Join(" ", names.Select(a => (string)element.Attribute(a)));

        static string[] Shapes(XElement document, string name, params string[] attributes) =>
            document.Descendants(svg + name).Select(e => Attributes(e, attributes)).ToArray();

        [Fact]
        public void Renders_telemetry_HUD_and_tracker_at_the_frame_size()
        {
            XElement document = Render(State());

            Assert.Equal("1280 720 0, 0, 1280, 720", Attributes(document, "width", "height", "viewBox"));
            string[] texts = Texts(document);
            Assert.Contains("ALT:123.4 m", texts);
            Assert.Contains("LAT:46.05512", texts);
            Assert.Contains("DAY", texts);
            Assert.Contains("REC", texts);
            Assert.Contains("123.40", texts);
            Assert.Contains("18.2", texts);
            // The tracker box is 64 px square centred on (800, 300): 800 − 32 = 768 and 300 − 32 =
            // 268.
            Assert.Contains("768 268 64 64", Shapes(document, "rect", "x", "y", "width", "height"));
        }

        [Fact]
        public void Horizon_turns_with_roll_and_moves_with_pitch()
        {
            OverlayState state = State();
            state.uavRoll = 90;
            state.uavPitch = 45;

            // centre (640, 360 + 90); the left part turned down, the right part up
            string[] lines = Shapes(Render(state), "line", "x1", "y1", "x2", "y2");
            // A 90° roll stands the horizon upright on x = 640; both segments lie 60 to 213 px
            // from y 450, one below and one above.
            Assert.Equal("640 663 640 510", lines[0]);
            Assert.Equal("640 390 640 237", lines[1]);
        }

        [Fact]
        public void Leaves_out_what_the_state_does_not_ask_for()
        {
            OverlayState state = State();
            state.trackerX = 0;
            state.trackerY = 0;
            state.recording = false;
            state.cameraMode = null;

            XElement document = Render(state, false);
            string[] texts = Texts(document);
            // "123.40" and "18.2" appear only with the HUD on, as the first test shows with the
            // same state.
            Assert.DoesNotContain("123.40", texts);
            Assert.DoesNotContain("18.2", texts);
            Assert.DoesNotContain("REC", texts);
            Assert.DoesNotContain("DAY", texts);
            // With the HUD off and the tracker at (0, 0), only two rects remain.
            Assert.Equal(2, document.Descendants(svg + "rect").Count());
        }

        [Fact]
        public void Needles_past_their_range_stop_at_the_end_of_their_box()
        {
            OverlayState state = State();
            state.roll = 500;
            state.pitch = -500;

            // The two needle circles, in document order, stay at their box ends for roll 500 and
            // pitch −500.
            Assert.Equal(new[] { "960 705", "16 540" }, Shapes(Render(state), "circle", "cx", "cy"));
        }

        [Fact]
        public void New_frame_size_changes_the_document()
        {
            VideoOverlay videoOverlay = new VideoOverlay();
            videoOverlay.SetOverlayResolution(1280, 720);
            // Setting the frame size after SetOverlayResolution is enough to change the width,
            // height and viewBox.
            videoOverlay.FrameWidth = 640;
            videoOverlay.FrameHeight = 480;

            XElement document = Render(videoOverlay, State());
            Assert.Equal("640 480 0, 0, 640, 480", Attributes(document, "width", "height", "viewBox"));
        }
    }
}
