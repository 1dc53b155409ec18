/*
 * Reads one OverlayState as JSON from standard input and writes the SVG that VideoOverlay draws
 * for it at the width and height given as the first two arguments.
 */
using System;
using System.Linq;
using System.Text.Json;

namespace PririTix.gst_player
{
    // Draws one overlay: gst_player WIDTH HEIGHT [--no-hud] < state.json > overlay.svg
    class Program
    {
        static void Main(string[] args)
        {
            VideoOverlay videoOverlay = new VideoOverlay();
            videoOverlay.SetOverlayResolution(int.Parse(args[0]), int.Parse(args[1]));

            // IncludeFields is needed because OverlayState has fields, not properties.
            OverlayState overlayState = JsonSerializer.Deserialize<OverlayState>(Console.In.ReadToEnd(),
                                                                                 new JsonSerializerOptions { IncludeFields = true });
            // The HUD is drawn unless any argument is exactly --no-hud.
            Console.Write(videoOverlay.GetSvgOverlayData(overlayState, !args.Contains("--no-hud")));
        }
    }
}
