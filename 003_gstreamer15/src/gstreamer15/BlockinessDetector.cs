/*
 * Plain public fields with no logic, holding blockiness measurements and their sample counts.
 */
namespace gstreamer15
{
    public class BlockinessDetector
    {
        
        public double BlockinessIndex;
        public bool Pixelized;
        public double BoundaryAverage;
        public double InternalAverage;
        public int BoundarySamples;
        public int InternalSamples;
  }
}
