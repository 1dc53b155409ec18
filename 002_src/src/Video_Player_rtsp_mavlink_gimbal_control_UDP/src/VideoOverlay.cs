/*
 * Builds a heads-up overlay for a video frame as SVG text. One SvgDocument sized to the frame
 * holds one SvgGroup. Each call to GetSvgOverlayData clears that group, redraws every shape and
 * text line from an OverlayState, and serializes the document to a UTF-8 string. The frame size
 * set through FrameWidth, FrameHeight or SetOverlayResolution drives every coordinate; until it is
 * set the document is 0 by 0. The draw helpers share only the group's child list and the frame
 * size, and they append in call order, so later shapes paint over earlier ones.
 */
using System;
using System.Text;
using System.Linq;
using System.IO;
using System.Drawing;
using Svg;
using PririTix.Utilities;

namespace PririTix.gst_player
{
    class VideoOverlay
    {
        /// <summary>
        /// Side length in pixels of the square drawn around the tracker point; half of it offsets
        /// the corner so the square is centered on the point.
        /// </summary>
        const int TRACKER_ICON_SIZE = 64;
        /// <summary>
        /// Stroke width shared by the crosshair, the tracker square, the needle frames and the
        /// center pointers of both tapes; the other lines set their own widths of 1 or 3.
        /// </summary>
        const int STROKE_WIDTH = 2;

        /// <summary>
        /// Created once and reused for the life of the instance; only its size and view box change
        /// afterwards.
        /// </summary>
        SvgDocument svgDocument = null;
        /// <summary>
        /// The only child of svgDocument and the container for everything drawn; RenderOverlay
        /// empties it before each frame, so shapes never build up across calls.
        /// </summary>
        private SvgGroup svgGroup = null;

        private int frameWidth = 0;
        private int frameHeight = 0;
        /// <summary>
        /// Each setter updates the document at once, so setting width and then height resizes it
        /// twice, passing through a mixed size in between.
        /// </summary>
        public int FrameWidth
        {
            set
            {
                frameWidth = value;
                UpdateOverlayResolution();
            }
            get { return frameWidth; }
        }
        public int FrameHeight
        {
            set
            {
                frameHeight = value;
                UpdateOverlayResolution();
            }
            get { return frameHeight; }
        }

        /// <summary>
        /// The field is always null at this point, so the document is always built here with the
        /// initial 0 by 0 size and view box; a later resolution update must supply the real size.
        /// </summary>
        public VideoOverlay()
        {
            if (svgDocument == null)
            {
                this.svgDocument = new SvgDocument { Width = frameWidth,
                                                       Height = frameHeight,
                                                       ViewBox = new SvgViewBox(0, 0, frameWidth, frameHeight) };
                this.svgGroup = new SvgGroup();
                this.svgDocument.Children.Add(this.svgGroup);
            }
        }

        /// <summary>
        /// Assigns both fields before a single update, so the document goes straight to the new
        /// size.
        /// </summary>
        public void SetOverlayResolution(int width, int height)
        {
            this.frameWidth = width;
            this.frameHeight = height;
            UpdateOverlayResolution();
        }

        /// <summary>
        /// Keeps the view box equal to the pixel size, so one SVG user unit is one frame pixel and
        /// every draw coordinate below is in pixels.
        /// </summary>
        private void UpdateOverlayResolution()
        {
            if (this.svgDocument == null)
                return;

            svgDocument.Width = this.frameWidth;
            svgDocument.Height = this.frameHeight;
            svgDocument.ViewBox = new SvgViewBox(0, 0, this.frameWidth, this.frameHeight);
        }


        /// <summary>
        /// Rendering and serialization happen together: the group is rebuilt from overlayState
        /// first, then the whole document is written out. Every call therefore does a full redraw,
        /// even when nothing changed.
        /// </summary>
        public string GetSvgOverlayData(OverlayState overlayState, bool drawHUD)
        {            
            RenderOverlay(overlayState, drawHUD);


            string svgDataString = "";
            using (var ms = new MemoryStream())
            {                
                // The bytes are copied out and decoded as UTF-8 inside the using block, before the
                // stream is disposed.
                svgDocument.Write(ms, true);
                svgDataString = Encoding.UTF8.GetString(ms.ToArray());
            }

            return svgDataString;
        }

        /// <summary>
        /// Does nothing when the group is missing. Call order sets stacking: gauges, then
        /// crosshair, tracker and needles, with the text columns painted on top.
        /// </summary>
        private void RenderOverlay(OverlayState overlayState, bool drawHUD)
        {
            if (svgGroup != null)
            {
                svgGroup.Children.Clear();
                // One twelfth of the frame height, halved, using integer division: a 1080-pixel
                // frame gives 1080/12 = 90, then 45. The same value serves as both the font size
                // and the line spacing.
                int lineFontHeight = frameHeight / 12 / 2;
                int lineHeight = frameHeight / 12 / 2;

                // Only the horizon, altimeter and speed tape depend on drawHUD; the crosshair,
                // tracker, needles and text are drawn either way.
                if (drawHUD)
                {
                    DrawHorizonOverlay(overlayState.uavRoll, overlayState.uavPitch, overlayState.uavYaw, Color.White);
                    DrawAltimeter(overlayState.uavAlt, lineFontHeight, Color.White);
                    DrawSpeedIndicator(overlayState.uavAirspeed, lineFontHeight, Color.White);
                }

                DrawCrosshair();
                DrawTrackerRectangle(overlayState.trackerX, overlayState.trackerY);
                DrawHorizontalNeedle(overlayState.roll, -180, 180);
                // Pitch is negated before it goes onto the -50..50 vertical scale, while roll goes
                // onto the -180..180 bottom scale unchanged.
                DrawVerticalNeedle(-overlayState.pitch, -50, 50);

                // posY is increased before each use, so the first baseline sits at lineHeight
                // rather than 0 and the text stays inside the frame; with 45-pixel lines the five
                // UAV lines land at 45, 90, 135, 180 and 225.
                int posY = 0;
                int posX = 30;
                // ToString formats with the current culture, so Replace turns a comma decimal
                // separator into a dot, and the text reads the same on any locale.
                DrawTextLine($"LAT:{overlayState.uavLat.ToString("0.00000").Replace(',', '.')}", posX, posY += lineHeight, lineFontHeight);
                DrawTextLine($"LON:{overlayState.uavLon.ToString("0.00000").Replace(',', '.')}", posX, posY += lineHeight, lineFontHeight);
                DrawTextLine($"ALT:{overlayState.uavAlt.ToString("0.0").Replace(',', '.')} m", posX, posY += lineHeight, lineFontHeight);
                DrawTextLine($"BAT: {overlayState.uavBatVoltage.ToString("0.00").Replace(',', '.')} V", posX, posY += lineHeight, lineFontHeight);
                DrawTextLine($"BAT: {overlayState.uavBatRemaining.ToString("0").Replace(',', '.')} %", posX, posY += lineHeight, lineFontHeight);

                // Each column restarts at the top and begins at a fixed x: 30 pixels, then 25%,
                // 55% and 80% of the width; on a 1920-wide frame that gives 30, 480, 1056 and
                // 1536.
                posY = 0;
                posX = (int)(frameWidth * 0.25f);
                DrawTextLine($"ASPD: {overlayState.uavAirspeed.ToString("0.00").Replace(',', '.')} m/s", posX, posY += lineHeight, lineFontHeight);
                DrawTextLine($"DIST: {overlayState.uavDistanceToHome.ToString("0").Replace(',', '.')} m", posX, posY += lineHeight, lineFontHeight);
                DrawTextLine($"HEAD: {overlayState.uavYaw.ToString("0.00").Replace(',', '.')}", posX, posY += lineHeight, lineFontHeight);

                posY = 0;
                posX = (int)(frameWidth * 0.55f);
                DrawTextLine($"LAT:{overlayState.targetLat.ToString("0.00000").Replace(',', '.')}", posX, posY += lineHeight, lineFontHeight);
                DrawTextLine($"LON:{overlayState.targetLon.ToString("0.00000").Replace(',', '.')}", posX, posY += lineHeight, lineFontHeight);

                posY = 0;
                posX = (int)(frameWidth * 0.8f);
                DrawTextLine($"FOV:{overlayState.fov.ToString("0.0").Replace(',', '.')}", posX, posY += lineHeight, lineFontHeight);
                // posY only advances for lines that are drawn, so when the mode is null the REC
                // line moves up into its slot.
                if (overlayState.cameraMode != null)
                    DrawTextLine($"{overlayState.cameraMode.ToUpper()}", posX, posY += lineHeight, lineFontHeight);
                if (overlayState.recording)
                    DrawTextLine($"REC", posX, posY += lineHeight, lineFontHeight, Color.Red);
            }
        }

        /* Draws single line of text.
            * @param textLine represent text that will be drawn
            * @param X represent X-position of drawn text
            * @param Y represent Y-position of drawn text
            * @param fontsize represent size of drawn text
            * */
        private void DrawTextLine(string textLine, int X, int Y, int fontSize, Color? textColor = null)
        {
            // The text is filled in textColor, or white when none is given, and outlined with a
            // 1-unit black stroke so it stays readable over both bright and dark video. In SVG the
            // Y coordinate is the text baseline, which is why callers pass the bottom of the line
            // rather than its top.
            var svgElementCollections = this.svgGroup.Children;

            SvgText svgText = new SvgText(textLine);
            svgText.Stroke = new SvgColourServer(Color.Black);
            svgText.Fill = new SvgColourServer(textColor.HasValue ? textColor.Value : Color.White);
            svgText.FontSize = fontSize;
            svgText.FontWeight = SvgFontWeight.Bold;
            svgText.FontFamily = "Consolas";
            svgText.StrokeWidth = 1;
            svgText.X.Add(X);
            svgText.Y.Add(Y);

            svgElementCollections.Add(svgText);
        }

        /// <summary>
        /// Draws a broken horizon line: two segments, each running from RectangleLength out to 60
        /// pixels from a center point, which leaves a 120-pixel gap. All four end points are
        /// rotated about that center by -roll.
        /// </summary>
        private void DrawHorizonOverlay(float roll, float pitch, float yaw, Color? color = null)
        {
            // The offset scales with frame height: Helpers.map gets pitch with input bounds
            // -45..45 and output bounds -RectangleHeight..RectangleHeight. On 1920x1080,
            // RectangleLength is 320 and RectangleHeight is 135.
            int RectangleLength = frameWidth / 6;
            int RectangleHeight = frameHeight / 8;
            float map_value = Helpers.map(pitch, -45, +45, -RectangleHeight, RectangleHeight);

            int center_x = frameWidth / 2;
            // Pitch shifts the pivot itself, so the whole line moves up or down before roll is
            // applied about the shifted point.
            int center_y = frameHeight / 2 + (int)map_value;

            // All four end points use the same pivot and angle, so the gap stays centered on the
            // pivot at any roll.
            var p1 = Helpers.RotatePoint(new Point(center_x - RectangleLength, center_y), new Point(center_x, center_y), -roll);
            var p2 = Helpers.RotatePoint(new Point(center_x - 60, center_y), new Point(center_x, center_y), -roll);

            var p3 = Helpers.RotatePoint(new Point(center_x + 60, center_y), new Point(center_x, center_y), -roll);
            var p4 = Helpers.RotatePoint(new Point(center_x + RectangleLength, center_y), new Point(center_x, center_y), -roll);

            var elementCollections = this.svgGroup.Children;
            elementCollections.Add(new SvgLine
            {
                StartX = p1.X,
                StartY = p1.Y,
                EndX = p2.X,
                EndY = p2.Y,                
                Fill = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                StrokeWidth = 3
            });
            elementCollections.Add(new SvgLine
            {
                StartX = p3.X,
                StartY = p3.Y,
                EndX = p4.X,
                EndY = p4.Y,
                Fill = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                StrokeWidth = 3
            });            
        }
        /// <summary>
        /// Draws a tape to the right of center: a vertical bar frameWidth/4 out, with 50-pixel caps
        /// at each end, a pointer line across it at mid height, the numeric value beside it, and
        /// whole-unit ticks that scroll with value.
        /// </summary>
        private void DrawAltimeter(float value, int fontsize, Color? color = null)
        {
            int RectangleLength = frameWidth / 4;
            // The half-height is taken from frameWidth, not frameHeight; on a 1920-wide frame it
            // is 240, so the bar is 480 pixels tall.
            int RectangleHeight = frameWidth / 8;
            int center_x = frameWidth / 2;
            int center_y = frameHeight / 2;

            var elementCollections = this.svgGroup.Children;
            elementCollections.Add(new SvgLine
            {
                StartX = center_x + RectangleLength,
                StartY = center_y - RectangleHeight,
                EndX = center_x + RectangleLength,
                EndY = center_y + RectangleHeight,
                Fill = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                StrokeWidth = 3
            });

            elementCollections.Add(new SvgLine
            {
                StartX = center_x + RectangleLength,
                StartY = center_y - RectangleHeight,
                EndX = center_x + RectangleLength + 50,
                EndY = center_y - RectangleHeight,
                Fill = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                StrokeWidth = 3
            });

            elementCollections.Add(new SvgLine
            {
                StartX = center_x + RectangleLength,
                StartY = center_y + RectangleHeight,
                EndX = center_x + RectangleLength + 50,
                EndY = center_y + RectangleHeight,
                Fill = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                StrokeWidth = 3
            });

            elementCollections.Add(new SvgLine
            {
                StartX = center_x + RectangleLength - 10,
                StartY = center_y,
                EndX = center_x + RectangleLength + 70,
                EndY = center_y,
                Fill = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                StrokeWidth = STROKE_WIDTH
            });

            // The readout sits 100 pixels right of the bar and 10 pixels below center, which puts
            // its baseline just under the pointer line.
            DrawTextLine(value.ToString("0.00").Replace(',', '.'), center_x + RectangleLength + 100, center_y+10, fontsize, Color.White);

            // step is the number of units that fit over the full bar, and dxy is the pixel spacing
            // per unit. Start is the unit at the bottom edge, which puts value at the center. With
            // a half-height of 240, dxy is 480/21 ≈ 22.86; for value 100, Start is 89.5.
            float step = 21;
            float dxy = 2 * RectangleHeight / step;
            float Start = value - (step * 0.5f);
            float Yt = center_y - RectangleHeight;
            float Xt = center_x + RectangleLength;

            // Each tick's Y works out to center_y + RectangleHeight - dxy*(i - Start), so higher
            // units sit higher on screen. For value 100, i runs from 90 to 110, and i = 100 gives
            // center_y + 240 - 22.86*10.5 = center_y.
            for (long i = (int)(value - step / 2) + 1; i <= value + step / 2; i++)
            {
                // Multiples of 5 get a 40-pixel tick and a label of size 22, padded on the left to
                // five characters; every other unit gets a 20-pixel tick.
                if (i % 5 == 0)
                {
                    elementCollections.Add(new SvgLine
                    {
                        StartX = Xt,
                        StartY = Yt - dxy * (i - Start) + RectangleHeight * 2,
                        EndX = Xt + 40,
                        EndY = Yt - dxy * (i - Start) + RectangleHeight * 2,
                        Fill = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                        Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                        StrokeWidth = 1
                    });
                    DrawTextLine(String.Format("{0,5}", i), (int)(Xt + 50), (int)(Yt - dxy * (i - Start) + RectangleHeight * 2) + 5, 22, Color.White);
                }
                else
                {
                    elementCollections.Add(new SvgLine
                    {
                        StartX = Xt,
                        StartY = Yt - dxy * (i - Start) + RectangleHeight * 2,
                        EndX = Xt + 20,
                        EndY = Yt - dxy * (i - Start) + RectangleHeight * 2,
                        Fill = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                        Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                        StrokeWidth = 1
                    });
                }
            }            
        }
        /// <summary>
        /// Mirrors DrawAltimeter on the left of center: the caps and ticks extend leftward, the
        /// readout sits 150 pixels left of the bar, and the tick labels start 70 pixels left of it.
        /// </summary>
        private void DrawSpeedIndicator(float value, int fontsize, Color? color = null)
        {
            int RectangleLength = frameWidth / 4;
            int RectangleHeight = frameWidth / 8;

            int center_x = frameWidth / 2;
            int center_y = frameHeight / 2;

            var elementCollections = this.svgGroup.Children;
            elementCollections.Add(new SvgLine
            {
                StartX = center_x - RectangleLength,
                StartY = center_y - RectangleHeight,
                EndX = center_x - RectangleLength,
                EndY = center_y + RectangleHeight,
                Fill = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                StrokeWidth = 3
            });

            elementCollections.Add(new SvgLine
            {
                StartX = center_x - RectangleLength,
                StartY = center_y - RectangleHeight,
                EndX = center_x - RectangleLength - 50,
                EndY = center_y - RectangleHeight,
                Fill = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                StrokeWidth = 3
            });

            elementCollections.Add(new SvgLine
            {
                StartX = center_x - RectangleLength,
                StartY = center_y + RectangleHeight,
                EndX = center_x - RectangleLength - 50,
                EndY = center_y + RectangleHeight,
                Fill = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                StrokeWidth = 3
            });

            elementCollections.Add(new SvgLine
            {
                StartX = center_x - RectangleLength + 10,
                StartY = center_y,
                EndX = center_x - RectangleLength - 70,
                EndY = center_y,                
                Fill = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                StrokeWidth = STROKE_WIDTH
            });

            DrawTextLine(value.ToString("0.0").Replace(',', '.'), center_x - RectangleLength - 150, center_y + 10, fontsize, Color.White);

            // Sixteen units span the bar, so Start is value - 8. For value 10, Start is 2, the
            // loop runs i = 3..18, and i = 10 lands at center_y + RectangleHeight - dxy*8 =
            // center_y.
            float step = 16;
            float dxy = 2 * RectangleHeight / step;
            float Start = value - (step * 0.5f);
            float Yt = center_y - RectangleHeight;
            float Xt = center_x - RectangleLength;

            // Both loop bounds pass through long casts, which truncate toward zero, so a
            // fractional bound is cut before the comparison.
            for (long i = (long)(value - step / 2) + 1; i <= (long)(value + step / 2); i++)
            {
                if (i % 5 == 0)
                {
                    elementCollections.Add(new SvgLine
                    {
                        StartX = Xt,
                        StartY = Yt - dxy * (i - Start) + RectangleHeight * 2,
                        EndX = Xt - 40,
                        EndY = Yt - dxy * (i - Start) + RectangleHeight * 2,
                        Fill = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                        Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                        StrokeWidth = 1
                    });
                    DrawTextLine(String.Format("{0,5}", i), (int)(Xt - 70), (int)(Yt - dxy * (i - Start) + RectangleHeight * 2) + 5, 22, Color.White);
                }
                else
                {
                    elementCollections.Add(new SvgLine
                    {
                        StartX = Xt,
                        StartY = Yt - dxy * (i - Start) + RectangleHeight * 2,
                        EndX = Xt - 20,
                        EndY = Yt - dxy * (i - Start) + RectangleHeight * 2,
                        Fill = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                        Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                        StrokeWidth = 1
                    });
                }
            }            
        }
        /// <summary>
        /// Draws a plus sign through the frame center, with two 64-pixel arms. The vertical arm
        /// uses color, defaulting to white, and the horizontal arm is always white. RenderOverlay
        /// passes no color, so both arms come out white.
        /// </summary>
        private void DrawCrosshair(Color? color = null)
        {
            int RectangleLength = 32;

            int center_x = frameWidth / 2;
            int center_y = frameHeight / 2;
            
            var elementCollections = this.svgGroup.Children;
            elementCollections.Add(new SvgLine
            {
                StartX = center_x,
                StartY = center_y - RectangleLength,
                EndX = center_x,
                EndY = center_y + RectangleLength,
                Fill = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                StrokeWidth = STROKE_WIDTH
            });

            elementCollections.Add(new SvgLine
            {
                StartX = center_x - RectangleLength,
                StartY = center_y,
                EndX = center_x + RectangleLength,
                EndY = center_y,
                Fill = new Svg.SvgColourServer(Color.White),
                Stroke = new Svg.SvgColourServer(Color.White),
                StrokeWidth = STROKE_WIDTH
            });
        }
        /// <summary>
        /// A position of exactly (0,0) means no target, and nothing is drawn. Any other point, even
        /// one off the frame, gets an unfilled yellow 64-pixel square centered on it, with the
        /// coordinates used as frame pixels without scaling.
        /// </summary>
        private void DrawTrackerRectangle(int x, int y)
        {
            if (x == 0 && y == 0)
                return;
            int RectangleLength = TRACKER_ICON_SIZE / 2;

            var elementCollections = this.svgGroup.Children;
            elementCollections.Add(new SvgRectangle()
            {
                X = x - RectangleLength,
                Y = y - RectangleLength,
                Width = TRACKER_ICON_SIZE,
                Height = TRACKER_ICON_SIZE,
                Fill = new Svg.SvgColourServer(Color.Transparent),
                Stroke = new Svg.SvgColourServer(Color.Yellow),
                StrokeWidth = STROKE_WIDTH
            });
        }
        private void DrawVerticalNeedle(float needlePosition, int minMapY = -50, int maxMapY = 50, Color? color = null)
        {
            // Draw vertical textbox
            int RectangleWidth = (int)Math.Round(frameWidth * 0.01f * 0.5f);
            // On 1920x1080 the half-width rounds from 9.6 to 10 and the half-height is 270, so the
            // box is 20 by 540 at x 10 and spans y 270 to 810.
            int RectangleHeight = (int)Math.Round(frameHeight * 0.5f * 0.5f);

            int start_x = 10;
            int start_y = frameHeight / 2;
            var elementCollections = this.svgGroup.Children;
            elementCollections.Add(new SvgRectangle()
            {
                X = start_x,
                Y = start_y - RectangleHeight,
                Width = RectangleWidth * 2,
                Height = RectangleHeight * 2,
                Fill = new Svg.SvgColourServer(Color.Transparent),
                Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                StrokeWidth = STROKE_WIDTH
            });

            // Draw vertical center line
            elementCollections.Add(new SvgLine()
            {
                StartX = start_x,
                StartY = start_y,
                EndX = start_x + (2 * RectangleWidth),
                EndY = start_y,
                Fill = new Svg.SvgColourServer(Color.Transparent),
                Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                StrokeWidth = STROKE_WIDTH
            });

            // Clamping to the scale keeps the dot inside the box: an input of 70 is drawn as 50.
            if (needlePosition > maxMapY)
                needlePosition = maxMapY;
            if (needlePosition < minMapY)
                needlePosition = minMapY;

            // Helpers.map gets the clamped value, the scale bounds and the box's top and bottom,
            // and its result is truncated to int. The dot's radius equals the box half-width, so
            // the dot spans the box's width.
            int map_value = (int)Helpers.map(needlePosition, minMapY, maxMapY, start_y - RectangleHeight, start_y + RectangleHeight);

            elementCollections.Add(new SvgCircle()
            {
                CenterX = start_x + RectangleWidth,
                CenterY = map_value,
                Radius = RectangleWidth,
                Fill = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White)
            });
        }

        /// <summary>
        /// Horizontal version of DrawVerticalNeedle, centered across the frame 20 pixels above its
        /// bottom edge, with no center line.
        /// </summary>
        private void DrawHorizontalNeedle(float needlePosition, int minMapX = -180, int maxMapX = 180, Color? color = null)
        {
            // Draw horizontal textbox
            int RectangleWidth = (int)Math.Round(frameWidth * 0.5f * 0.5f);
            // On 1920x1080 the half-width is 480 and the half-height rounds from 8.1 to 8, so the
            // box spans x 480 to 1440 and y 1060 to 1076.
            int RectangleHeight = (int)Math.Round(frameHeight * 0.015f * 0.5f);

            int start_x = frameWidth / 2;
            int start_y = frameHeight - 20;
            var elementCollections = this.svgGroup.Children;
            elementCollections.Add(new SvgRectangle()
            {
                X = start_x - RectangleWidth,
                Y = start_y,
                Width = RectangleWidth * 2,
                Height = RectangleHeight * 2,
                Fill = new Svg.SvgColourServer(Color.Transparent),
                Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                StrokeWidth = STROKE_WIDTH
            });

            // Values beyond the scale are pinned to its ends; with the default bounds, a roll of
            // 200 is drawn as 180.
            if (needlePosition > maxMapX)
                needlePosition = maxMapX;
            if (needlePosition < minMapX)
                needlePosition = minMapX;

            // The dot is centered vertically in the box with the box's half-height as its radius,
            // so it touches the top and bottom edges.
            int map_value = (int)Helpers.map(needlePosition, minMapX, maxMapX, start_x - RectangleWidth, start_x + RectangleWidth);

            elementCollections.Add(new SvgCircle()
            {
                CenterX = map_value,
                CenterY = start_y + RectangleHeight,
                Radius = RectangleHeight,
                Fill = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White),
                Stroke = new Svg.SvgColourServer(color.HasValue ? color.Value : Color.White)
            });
        }
    }
}
