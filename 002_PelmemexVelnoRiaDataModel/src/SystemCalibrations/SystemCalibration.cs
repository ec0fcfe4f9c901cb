/*
 * Fits a per-well system calibration for one dye across repeated scans. For each well it regresses
 * mean intensity on the lamp dose meter reading over the scans, then divides the fitted slope by
 * the chip calibration's gain for that well. The fitted intercept is kept as the offset, and the
 * well centre is averaged over the scans. The largest sub-array shift seen across scans is tracked
 * alongside, and gains are normalised at the end.
 */
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using DotNetMatrix;
using System.Collections;
using Pelmemex.VelnoRia;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel.SystemCalibrations
{
    class SystemCalibration : CalibrationBase
    {
        public SystemCalibration()
        {
        }

        public GainAtColor GetSystemCalibration(
            Dye dye,
            C2D2DBoxData cData,
            int color_indx,
            int cn,
            int sn,
            int xn, 
            int yn,
            double chamber_size_x, 
            double chamber_size_y,
            ArrayList imageList,
            GainAtColor chipCal)
        {            
            GainAtColor gacSystemCal = new GainAtColor(xn, yn, dye);
            gacSystemCal.x_loc = new double[xn, yn];
            gacSystemCal.y_loc = new double[xn, yn];
            //MaxScanShift is used in GetChipCalibrationBySubArray to determine how long it waits to see if the chip has moved
            gacSystemCal.MaxScanShift = 0;
            //Prevcalc tells us how far a subarray has been shifted by comparing it to the previous scans.
            //Since this is system Calibration, it must be scan 0.
            Point[,] PrevCalc = null;
            // Previous locations are seeded from scan 0 for this colour. GetMaxScanShift is then
            // called for every well and scan, carrying the running maximum in MaxScanShift.
            InitPrevLoc(ref PrevCalc, cData, color_indx, 0, xn, yn);
            for (int j = 0; j < yn; j++)
            {
                for (int i = 0; i < xn; i++)
                {
                    double[] LampPW = new double[sn];
                    double[] ave_array = new double[sn];
                    double wellx = 0;
                    double welly = 0;
                    for (int k = 0; k < sn; k++)
                    {
                        BMImage img = imageList[k * cn + color_indx] as BMImage;
                        //find Max Shift for each chamber from the expected.
                        gacSystemCal.MaxScanShift = GetMaxScanShift(ref PrevCalc, cData, color_indx, gacSystemCal.MaxScanShift,k, xn, yn);
                        LampPW[k] = img.DoseMeterReading;
                        ave_array[k] = cData.m_data[k, color_indx].m_data[i, j].ave;
                        wellx = wellx + cData.m_data[k, color_indx].m_data[i, j].wellx;
                        welly = welly + cData.m_data[k, color_indx].m_data[i, j].welly;

                    }
                    // A degree-1 fit over the sn scans of this well: coefficient 0 is stored as
                    // the offset, and coefficient 1 is the slope of intensity against dose meter
                    // reading.
                    double[] xCoeffs = LeastSquareSolver.Solve(LampPW, ave_array, 1);
                    // The slope is divided by the chip gain. For example, a slope of 2.0 with a
                    // chip gain of 0.5 gives 4.0 before NormalizeGains rescales it.
                    double gain = xCoeffs[1]/ chipCal.gains[i, j];
                    gacSystemCal.gains[i, j] = gain;
                    gacSystemCal.offsets[i, j] = xCoeffs[0];
                    // The average well position over the scans is moved by half a chamber to the
                    // centre. Summed x of 300 over 3 scans with a chamber 20 pixels wide gives 100
                    // + 10 = 110.
                    gacSystemCal.x_loc[i, j] = wellx / sn + chamber_size_x / 2;
                    gacSystemCal.y_loc[i, j] = welly / sn + chamber_size_y / 2;
                }
            }
            gacSystemCal.NormalizeGains();         
            
            return gacSystemCal;
        }

        
    }
}
