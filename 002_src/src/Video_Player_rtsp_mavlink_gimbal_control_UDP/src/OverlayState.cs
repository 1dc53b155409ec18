/*
 * Telemetry as public fields that Program fills from JSON and VideoOverlay reads when drawing.
 */
namespace PririTix.gst_player
{
    // Telemetry that VideoOverlay draws
    class OverlayState
    {
        /// <summary>
        /// The tests show that uavRoll and uavPitch turn and shift the horizon, while roll and
        /// pitch below move needles that stop at their box ends.
        /// </summary>
        public float uavRoll;
        public float uavPitch;
        public float uavYaw;
        public float uavAlt;
        public float uavAirspeed;
        public double uavLat;
        public double uavLon;
        public float uavBatVoltage;
        public float uavBatRemaining;
        public float uavDistanceToHome;
        public double targetLat;
        public double targetLon;
        public int trackerX;
        public int trackerY;
        public float roll;
        public float pitch;
        public float fov;
        public string cameraMode;
        public bool recording;
    }
}
