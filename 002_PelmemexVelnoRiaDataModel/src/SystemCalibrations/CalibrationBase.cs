/*
 * Shared steps for the calibration classes: tracking how far well positions move between scan
 * cycles, and fitting intensity against dose with a straight line. InitPrevLoc must run first;
 * each GetMaxScanShift call then reads and overwrites the same prev_loc grid, so every cycle is
 * compared with the one before it.
 */
using System;
using System.Drawing;
using DotNetMatrix;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.DataModel.Images;

namespace Pelmemex.VelnoRia.DataModel.SystemCalibrations
{
	internal class CalibrationBase
	{
		#region Constant Definitions
			/// <summary>
			/// Intensities at or above this value are left out of the line fit.
			/// </summary>
			private	const	int	IntThre = 25000;
		#endregion Constant Definitions
		
		protected void InitPrevLoc(ref Point[,] prev_loc,
							C2D2DBoxData cData, int color_indx, int cyc_idx, 
							int xn, int yn)
		{
			prev_loc = new Point[xn, yn];
			for(int j=0; j<yn; j++)
			{
				for(int i=0; i<xn; i++)
				{
					prev_loc[i,j].X = cData.m_data[cyc_idx,color_indx].m_data[i,j].wellx;
					prev_loc[i,j].Y = cData.m_data[cyc_idx,color_indx].m_data[i,j].welly;
				}
			}
		}
		/// <summary>
		/// Returns the larger of MaxScanShift and the biggest X or Y move of any well since the
		/// positions held in prev_loc. For example, a well moving from (10,12) to (13,11) gives 3.
		/// </summary>
		protected int GetMaxScanShift(
							ref Point[,] prev_loc,
							C2D2DBoxData cData, 
							int color_indx, 
							int MaxScanShift,
							int cyc_idx, int xn, int yn)
		{
			for(int j=0; j<yn; j++)
			{
				for(int i=0; i<xn; i++)
				{
					int xx = Math.Abs(prev_loc[i,j].X - cData.m_data[cyc_idx,color_indx].m_data[i,j].wellx);
					int yy = Math.Abs(prev_loc[i,j].Y - cData.m_data[cyc_idx,color_indx].m_data[i,j].welly);
					MaxScanShift = Math.Max(MaxScanShift, Math.Max(xx,yy));
					prev_loc[i,j].X = cData.m_data[cyc_idx,color_indx].m_data[i,j].wellx;
					prev_loc[i,j].Y = cData.m_data[cyc_idx,color_indx].m_data[i,j].welly;
				}
			}
			return MaxScanShift;
		}
		protected bool SolveGainAndOffset(double[] x_vals, double[] y_vals,
									ref double gain, ref double offset)
		{
			int nn = GetLinearDim(y_vals);
			double[] x = new double[nn];
			double[] y = new double[nn];
			
			int count = 0;
			// Keeps only the pairs whose y value is under IntThre. Both arrays are read with the
			// same index, so y_vals must be at least as long as x_vals. For example, y values
			// {1000, 30000, 20000} keep pairs 0 and 2.
			for(int i=0; i<x_vals.GetLength(0); i++)
			{
				if(y_vals[i] < IntThre)
				{
					x[count] = x_vals[i];
					y[count] = y_vals[i];
					count++;
				}
			}
			double[] res = DotNetMatrix.LeastSquareSolver.Solve(x,y,1);

			// Coefficient 0 of the fit is used as the offset and coefficient 1 as the gain.
			gain = res[1];
			offset = res[0];
			return true;
		}
		private int GetLinearDim(double[] yvals)
		{
			int count = 0;
			for(int i=0; i<yvals.GetLength(0); i++)
			{
				if(yvals[i] < IntThre)
					count++;
			}
			return count;
		}
	}
}
