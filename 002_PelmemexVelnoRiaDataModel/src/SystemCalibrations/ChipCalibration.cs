/*
 * Reads the calibration scan layout from a CSV file, then turns a run's per-well average
 * intensities and dose-meter readings into gain and offset grids. Init must succeed first.
 * GetScanSystemCals fits the system calibration over the scan-size grid from the first cycles.
 * GetChipCalibration fits the full chip from the cycles that follow and divides each gain by the
 * matching system gain. Both walk cycles in a fixed scan order, record the largest well shift with
 * the inherited helpers, and return null for any other ScanOrder.
 */
using System;
using System.Drawing;
using System.Collections;
using System.IO;
using DotNetMatrix;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.DataModel.Images;

namespace Pelmemex.VelnoRia.DataModel.SystemCalibrations
{
	internal class ChipCalibration : CalibrationBase
	{
		#region Constant Definitions
			const string Chip_FullSize = "Chip Full Size";
			const string Chip_ScanSize = "Chip Scan Size";
			const string SysCal_TPS = "SysCal Total Position Scan";
			const string SysCal_SO = "SysCal Scan Order";
			const string SysCal_TSEP = "SysCal Time Scan At Each Position";
			const string SysCal_NCalChambers = "Number of Calibiration Chambers";
			const string SysCal_CalChamber = "Calibration Chamber Location #";
			
			const string ChipCal_TPS = "ChipCal Total Position Scan";
			const string ChipCal_SO = "ChipCal Scan Order";
			const string ChipCal_TSEP = "ChipCal Time Scan At Each Position";
		#endregion Constant Definitions
		
		/// <summary>
		/// These fields are filled by Init; a key missing from the file leaves its field at its
		/// default value, and nCalChamberLocs stays null.
		/// </summary>
		Point	nChipFullSize;
		Point	nChipScanSize;
		Point	nNumOfSysCalScans;
		int		nTimeForSysCals;
		Point[]	nCalChamberLocs;
		ScanOrder	enSysCalScanOrder;

		Point	nNumOfChipCalScans;
		int		nTimeForChipCals;
		ScanOrder	enChipCalScanOrder;
		
		public bool Init(string chiprunDirectory)
		{
			string fp = 
				Path.Combine(chiprunDirectory, "CalibrationChipScanConfig (510x).csv");
			
			// A missing file, or any parse or index error caught below, makes Init return false;
			// lines with unknown keys are ignored.
			if(!File.Exists(fp))
				return false;
				
			bool ok = true;
			StreamReader file = null;
			try{
				
				char[] cc = new char[] {','};
				file = new StreamReader(fp);
				string str = file.ReadLine();
				while(str != null)
				{
					string[] strs = str.Split(cc);
					// Keys are matched case-insensitively against the first comma-separated field;
					// values are read from fields 1 and 2.
					if(strs[0].ToUpper() == Chip_FullSize.ToUpper())
					{
						nChipFullSize.X = Convert.ToInt32(strs[1]);
						nChipFullSize.Y = Convert.ToInt32(strs[2]);
					}
					else if(strs[0].ToUpper() == Chip_ScanSize.ToUpper())
					{
						nChipScanSize.X = Convert.ToInt32(strs[1]);
						nChipScanSize.Y = Convert.ToInt32(strs[2]);
					}
					else if(strs[0].ToUpper() == SysCal_TPS.ToUpper())
					{
						nNumOfSysCalScans.X = Convert.ToInt32(strs[1]);
						nNumOfSysCalScans.Y = Convert.ToInt32(strs[2]);
					}
					else if(strs[0].ToUpper() == ChipCal_TPS.ToUpper())
					{
						nNumOfChipCalScans.X = Convert.ToInt32(strs[1]);
						nNumOfChipCalScans.Y = Convert.ToInt32(strs[2]);
					}
					else if(strs[0].ToUpper() == SysCal_SO.ToUpper())
					{
						enSysCalScanOrder = (ScanOrder)Enum.Parse(typeof(ScanOrder), strs[1]);
					}
					else if(strs[0].ToUpper() == ChipCal_SO.ToUpper())
					{
						enChipCalScanOrder = (ScanOrder)Enum.Parse(typeof(ScanOrder), strs[1]);
					}
					else if(strs[0].ToUpper() == SysCal_TSEP.ToUpper())
					{
						nTimeForSysCals = Convert.ToInt32(strs[1]);
					}
					else if(strs[0].ToUpper() == ChipCal_TSEP.ToUpper())
					{
						nTimeForChipCals = Convert.ToInt32(strs[1]);
					}
					else if(strs[0].ToUpper() == SysCal_NCalChambers.ToUpper())
					{
						// The chamber count line must come before any chamber location line,
						// because those lines index into this array; otherwise the exception is
						// caught and Init returns false.
						nCalChamberLocs = new Point[Convert.ToInt32(strs[1])];
					}
					else if(strs[0].ToUpper().StartsWith(SysCal_CalChamber.ToUpper()))
					{
						// The number after the key prefix is 1-based, so "Calibration Chamber
						// Location #3" fills index 2.
						int indx = Convert.ToInt32(strs[0].Substring(SysCal_CalChamber.Length)) - 1;
						nCalChamberLocs[indx].X = Convert.ToInt32(strs[1]);
						nCalChamberLocs[indx].Y = Convert.ToInt32(strs[2]);
					}
					str = file.ReadLine();
				}
			}catch{
				ok = false;
			}finally{
				if(file != null)
					file.Close();
				file = null;
			}
			return ok;
		}
		
		public GainAtColor GetScanSystemCals(Dye dye,
                              C2D2DBoxData cData,
								System.Collections.ArrayList imageList)
		{
			// Only bottom-right to top-left row scanning is supported.
			if(enSysCalScanOrder != ScanOrder.RowByRow_BR2TL)
				return null;

			int num_x = nChipScanSize.X;
			int num_y = nChipScanSize.Y;
			
			GainAtColor gac = new GainAtColor(num_x, num_y, dye);
			
			int num_calp = nCalChamberLocs.Length;
			// Indexed by well, chamber and repeat; a value is written only where a chamber falls
			// inside the scan grid.
			double[,,,] intVals = new double[num_x, num_y, num_calp, nTimeForSysCals];
			double[,,,] doseVals = new double[num_x, num_y, num_calp, nTimeForSysCals];
			
			int cycle_indx = 0;
			Point[,] prev_loc = null;
			
			// init the max shift
			gac.MaxScanShift = 0;
			// Seeds prev_loc from cycle 0 with colour index 1, so the first shift measured is
			// zero.
			InitPrevLoc(ref prev_loc, cData, 1, cycle_indx, num_x, num_y);
			
			// Scan positions run from the last row and column back to the first, with
			// nTimeForSysCals consecutive cycles at each. This uses nNumOfSysCalScans.X *
			// nNumOfSysCalScans.Y * nTimeForSysCals cycles in all, which is the cycle where
			// GetChipCalibration starts.
			for(int j = nNumOfSysCalScans.Y-1; j>=0; j--)
			{
				for(int i = nNumOfSysCalScans.X-1; i>=0; i--)
				{
					for(int repeat = 0; repeat < nTimeForSysCals; repeat++)
					{
						gac.MaxScanShift = GetMaxScanShift(ref prev_loc,
											cData, 1, gac.MaxScanShift, cycle_indx, num_x, num_y);
						
						for(int k=0; k<num_calp; k++)
						{
							// The chamber's well moves by one for each scan step taken from the
							// start corner; with 3 positions in X, i=2 adds 0 and i=0 adds 2.
							int ii = nCalChamberLocs[k].X + (nNumOfSysCalScans.X-1-i);
							int jj = nCalChamberLocs[k].Y + (nNumOfSysCalScans.Y-1-j);
							
							if(ii>=0 && ii<num_x && jj>=0 && jj<num_y)
							{
								// This position has a system calibration
								intVals[ii,jj,k,repeat] = cData.m_data[cycle_indx,1].m_data[ii,jj].ave;
								// The dose reading comes from the image at index cycle*2+1, so
								// imageList holds two images per cycle.
								BMImage bmimg = imageList[cycle_indx*2+1] as BMImage;
								doseVals[ii,jj,k,repeat] = bmimg.DoseMeterReading;
							}
						}
						cycle_indx++;
					}
				}
			}
			
			for(int i=0; i<num_x; i++)
			{
				for(int j=0; j<num_y; j++)
				{
					double gain_sum=0.0, offset_sum=0.0;
					for(int k=0; k<num_calp; k++)
					{
						double[] x = new double[nTimeForSysCals];
						double[] y = new double[nTimeForSysCals];
						
						for(int m=0; m<nTimeForSysCals; m++)
						{
							x[m] = intVals[i,j,k,m];
							y[m] = doseVals[i,j,k,m];
						}
						
						double gain=0.0, offset=0.0;
						// Dose is passed as x and intensity as y, so the gain is intensity per
						// unit dose and intensities at or above IntThre are left out.
						SolveGainAndOffset(y, x, ref gain, ref offset);
						
						gain_sum += gain;
						offset_sum += offset;
					}
					// Each well's gain and offset are plain means over all chambers;
					// NormalizeGains then rescales the gains to a mean of 1.
					gac.gains[i,j] = gain_sum/num_calp;
					gac.offsets[i,j]= offset_sum/num_calp;
				}
			}
			gac.NormalizeGains();
			return gac;
		}

		public GainAtColor GetChipCalibration(Dye dye,
                            C2D2DBoxData cData,
                            System.Collections.ArrayList imageList,
                            GainAtColor sysCal)
		{
			// Only top-left to bottom-right row scanning is supported.
			if(enChipCalScanOrder != ScanOrder.RowByRow_TL2BR)
				return null;
				
			int num_x = nChipFullSize.X;
			int num_y = nChipFullSize.Y;
				
			GainAtColor gac = new GainAtColor(num_x, num_y, dye);

			int step_x = nChipScanSize.X;
			int step_y = nChipScanSize.Y;
			// Chip calibration cycles follow directly after all system calibration cycles.
			int cycle_indx = nNumOfSysCalScans.X * nNumOfSysCalScans.Y * nTimeForSysCals;

			Point[,] prev_loc = null;

			// init the shift because blob movement
			gac.MaxScanShift = 0;
			// Seeding from the last system calibration cycle makes the first shift measure the
			// move between the two phases.
			InitPrevLoc(ref prev_loc, cData, 1, cycle_indx-1, step_x, step_y);
			
			for(int s_j=0; s_j < nNumOfChipCalScans.Y; s_j++)
			{
				for(int s_i=0; s_i < nNumOfChipCalScans.X; s_i++)
				{
					for(int jj=0; jj < step_y; jj++)
					{
						for(int ii=0; ii < step_x; ii++)
						{
							double[] t_dose = new double [nTimeForChipCals];
							double[] avg_int = new double [nTimeForChipCals];
							for(int repeat=0; repeat < nTimeForChipCals; repeat++)
							{
								// Cycles run tile by tile in row order, with nTimeForChipCals
								// repeats each. For example, start 12, 2 tiles per row and 3
								// repeats give tile (1,1), repeat 2 = 12 + 3*3 + 2 = 23.
								int cycle_indx2 = cycle_indx + (s_j*nNumOfChipCalScans.X+s_i)*nTimeForChipCals + repeat;
								BMImage bmimg = imageList[cycle_indx2*2+1] as BMImage;
								
								// The same cycles are revisited for every well of the tile, so the
								// shift is tracked only at the first well, which compares each
								// cycle once.
								if(ii==0 && jj==0)
								{
									gac.MaxScanShift = 
										GetMaxScanShift(ref prev_loc,
											cData, 1, gac.MaxScanShift, cycle_indx2, step_x, step_y);
								}
												
								t_dose[repeat] = bmimg.DoseMeterReading;
								avg_int[repeat] = cData.m_data[cycle_indx2,1].m_data[ii,jj].ave;
							}
							double gain=0.0, offset=0.0;
							SolveGainAndOffset(t_dose, avg_int, ref gain, ref offset);
							// sysCal is indexed by the well's position inside the tile, so its
							// grid must be at least step_x by step_y. The result is stored at the
							// well's position on the full chip.
							double newgain = gain / sysCal.gains[ii,jj];
							gac.gains[s_i*step_x+ii, s_j*step_y+jj] = newgain;
							gac.offsets[s_i*step_x+ii, s_j*step_y+jj] = offset;
						}
					}
				}
			}
			gac.NormalizeGains();
			return gac;
		}

	}
}
