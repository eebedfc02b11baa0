/*
 * Flags black and fading frames from the luma plane of I420 frames, one frame per Process call.
 * Each frame is split into a grid of cells, and every second pixel in both directions is tested
 * against BlackThreshold. Cells that are almost all dark add their _weights entry to a
 * centre-weighted score. The score sets IsFade for that frame alone, while _blackFrames carries a
 * run of black-scoring frames across calls until Reset clears it.
 */
namespace gstreamer15
{
    public class BlackDetector
    {
        public int GridSize = 5;               // 5×5 規劃格
        public int BlackThreshold = 24;        // 一定範圍內就ok
        public int DurationFrames = 50;        // 連續幾幀判定為 black

        /// <summary>
        /// The weights sum to 78, so the centre cell alone scores about 12.8. With every cell black
        /// except the four corners, the score is 74/78 ≈ 94.9, which is a fade rather than black.
        /// </summary>
        private readonly int[,] _weights = new int[,]
        {
   { 1, 2, 3, 2, 1 },
   { 2, 4, 5, 4, 2 },
   { 3, 5, 10, 5, 3 }, // 中心權重最高
   { 2, 4, 5, 4, 2 },
   { 1, 2, 3, 2, 1 }
        };

        private int _blackFrames = 0;

        public void Reset()
        {
            _blackFrames = 0;
        }

        public BlackResult Process(byte[] frame, int width, int height)
        {
            BlackResult result = new BlackResult();
            // A null frame returns an all-default result and leaves the run counter unchanged.
            if (frame == null) return result;

            int w = width; // I420 Y plane: width × height
            // Integer division drops the remainder: with width 1918, cellW is 383 and the last 3
            // columns are never sampled.
            int cellW = width / GridSize;
            int cellH = height / GridSize;

            int blackCount = 0;
            int totalCells = GridSize * GridSize;
            double percentSum = 0;

            int weightedBlackSum = 0; // 加權 black cell 分數
            int weightedCellSum = 0; // 加權總分數 (分母)

            for (int y = 0; y < GridSize; y++)
            {
                for (int x = 0; x < GridSize; x++)
                {
                    int cx0 = x * cellW;
                    int cx1 = (x + 1) * cellW;
                    int cy0 = y * cellH;
                    int cy1 = (y + 1) * cellH;
                    int darkCount = 0;
                    int pixelCount = 0;

                    for (int i = cy0; i < cy1; i+=2)
                    {
                        int row = i * w;
                        for (int j = cx0; j < cx1; j+=2)
                        {
                            if (frame[row + j] <= BlackThreshold)
                                darkCount++;
                            pixelCount++;
                        }
                    }

                    if (pixelCount == 0)
                        continue;

                    double percent = 100.0 * darkCount / pixelCount;
                    percentSum += percent;

                    int weight = _weights[y, x];
                    weightedCellSum += weight; // 分母加入權重總和

                    // With a step of 2, a 384×216 cell gives 20736 samples, so at most 207 may
                    // exceed the threshold for the cell to count as black.
                    if (percent >= 99.0)
                    {
                        blackCount++;
                        weightedBlackSum += weight;
                    }
                }
            }

            result.BlackCells = blackCount;
            result.TotalCells = totalCells;
            result.BlackPercent = percentSum / totalCells;
            result.WeightedScore = 100.0 * weightedBlackSum / weightedCellSum; // normalize

            if (result.WeightedScore >= 70.0 && result.WeightedScore < 95.0)
            {
                //fade
                result.IsFade = true;
            }
            // 判定黑畫面
            if (result.WeightedScore >= 95.0)
            {
                _blackFrames++;
            }
            else
            {
                // Any frame scoring below 95, fades included, restarts the run, so IsBlack needs
                // DurationFrames consecutive black frames and stays set while the run lasts.
                _blackFrames = 0; // reset
            }



            if (_blackFrames >= DurationFrames)
            {
                result.IsBlack = true;//持续黑幀
            }


            return result;
        }
    }

    public class BlackResult
    {
        public bool IsBlack;
        public bool IsFade;
        public double BlackPercent;   // 各格平均黑色百分比
        public int BlackCells;        // 黑色區塊數量
        public int TotalCells;        // 格子總數 (25)
        public double WeightedScore;  // 權重計算後分數 (0~100)
    }


}
