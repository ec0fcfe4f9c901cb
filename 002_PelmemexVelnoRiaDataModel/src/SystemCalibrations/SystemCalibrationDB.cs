/*
 * Stores the GainAtColor calibrations collected for one system, and checks, merges, deletes and
 * exports them by chip barcode. Ratio export pairs each reporter calibration with a passive
 * reference on the same chip and divides their gains well by well. It fits a surface of ActiveArea
 * size through SurfaceModel and writes raw and fitted ratio grids, each rescaled to mean 1, as CSV
 * lines. When all chips are exported, the fitted grids are also averaged, and each chip's
 * deviation from that average is reported.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.SystemCalibrations;

namespace Pelmemex.VelnoRia.DataModel.SystemCalibrations
{
	[Serializable]
	public class SystemCalibrationDB
	{
		public string			SystemID;
		/// <summary>
		/// Only its width and height are used, as the surface model's dimensions.
		/// </summary>
		private	Rectangle		ActiveArea;
		public	List<GainAtColor>	lCals = null;
		
		public SystemCalibrationDB(string sysID, Rectangle aa)
		{
			SystemID = sysID;
			ActiveArea = aa;
			lCals = new List<GainAtColor>();
		}
		public int Count
		{
			get{ return lCals.Count; }
		}
		public List<string> GetChipBarcodes()
		{
			// Returns distinct barcodes in first-seen order, or null when nothing is stored.
			if(lCals == null || lCals.Count < 1)
				return null;
				
			List<string> l_bars = new List<string>();
			bool exist;	
			foreach(GainAtColor gac in lCals)
			{
				exist = false;
				foreach(string bar in l_bars)
				{
					if(bar == gac.Barcode){
						exist = true;
						break;
					}
				}
				if(!exist)
					l_bars.Add(gac.Barcode);
			}
			return l_bars;
		}
		
		public List<string> GetGACNames(string chipbarcode)
		{
			if(lCals == null || lCals.Count < 1)
				return null;
				
			List<string> l_names = new List<string>();
			foreach(GainAtColor gac in lCals)
			{
				// A null or empty barcode, or ALL in any letter case, selects every chip; each
				// name is returned once.
				if( string.IsNullOrEmpty(chipbarcode) ||
					chipbarcode == gac.Barcode ||
					chipbarcode.ToUpper() == "ALL"){
					if(!l_names.Contains(gac.Name))
						l_names.Add(gac.Name);
				}
			}
			return l_names;
		}

		public bool IsMyCalAndNotExisted(List<GainAtColor> l_gac)
		{
			if(l_gac == null || l_gac.Count < 1)
				return false;
			bool notExist;
			foreach(GainAtColor gac0 in l_gac)
			{
				// Only the first entry from this system is checked. It counts as new when no
				// stored calibration has the same acquisition time and barcode. A list with no
				// entry from this system gives false.
				if(gac0.SystemID == SystemID)		// my calibration
				{
					notExist = true;
					foreach(GainAtColor gac in lCals)
					{
						if(gac0.AcqTime == gac.AcqTime &&
							gac0.Barcode == gac.Barcode)
						{
							notExist = false;
							break;
						}
					}
					return notExist;
				}
			}
			return false;
		}
		public bool Exists(List<GainAtColor> l_gac)
		{
			// A null list counts as existing; otherwise any shared pair of acquisition time and
			// barcode is a match.
			if(l_gac == null)
				return true;
			foreach(GainAtColor gac0 in lCals)
			{
				foreach(GainAtColor gac in l_gac)
				{
					if(gac0.AcqTime == gac.AcqTime &&
						gac0.Barcode == gac.Barcode)
					{
						return true;
					}
				}
			}
			return false;
		}
		
		public void Add(List<GainAtColor> lgac)
		{
			if(lgac != null)
			{
				// Entries are appended as given, with no duplicate check.
				foreach(GainAtColor gac in lgac)
					lCals.Add(gac);
			}
		}

		public void Delete(string chipBarcode)
		{
			// Removes one matching entry per pass and then rescans, because removing from lCals
			// inside its own foreach would throw; the loop stops when a pass finds no match.
			while(true)
			{
				GainAtColor gac0 = null;
				foreach(GainAtColor gac in lCals)
				{
					if(gac.Barcode == chipBarcode){
						gac0 = gac;
					}
				}
				if(gac0 == null)
					break;
				lCals.Remove(gac0);
				gac0 = null;
			}
		}
		
		public SurfaceModel GetSurfModel(string chipBarcode, Dye reporter_dye, Dye passiveref_dye)
		{
			double[,]   ratios = null;
			double[,,]	locs   = null;
			
			// Returns null when no reporter and passive reference pair matches these dyes.
			if(!GetRatioAndLocs(chipBarcode, reporter_dye, passiveref_dye, out ratios, out locs))
				return null;
			
			return new SurfaceModel(ActiveArea.Width, ActiveArea.Height,
										ref ratios, ref locs,
										CalculationType.Normalization,
										SurfaceType.Poly2D_3);
		}
		
		// It may export more than one chip based on the chipBarcode is "ALL" or not
		public bool ExportRatios(string chipBarcode, string PassiveRef, string Reporter, string FileName)
		{
			// True once the CSV file is written.
			bool ok = false;
			List<GainAtColor> l_gacs = null;
			GainAtColor gac0 = null;
			
			List<string> l_csv = new List<string>();
			
			if(chipBarcode.ToUpper() == "ALL")
			{
				List<string> chips = GetChipBarcodes() ?? new List<string>();
				double[,,]	locs = null;
				System.Collections.ArrayList ratios_avg = new System.Collections.ArrayList();
				List<string> chipbarcodes = new List<string>();
				for(int i=0; i<chips.Count; i++)
				{
					string cid = chips[i];
					if(GetGacForRatios(cid, PassiveRef, out gac0, out l_gacs))
					{
						foreach(GainAtColor gac in l_gacs)
						{
							if(Reporter == gac.Name)
							{
								// The surface model is looked up again by the dyes' wavelengths,
								// not by the names matched here.
								SurfaceModel sm = GetSurfModel(cid, gac.DyeUsed, gac0.DyeUsed);
								// Locations come from the first matched pair and are reused for
								// every chip, so all fitted grids are sampled at the same points
								// and can be averaged.
								if(locs == null)
									locs = GetLocs(gac, gac0);
								double[,] ratios = GetFittedRatio(sm, locs);
								ratios_avg.Add(ratios);
								chipbarcodes.Add(cid);
								csvRatio(cid, "Fitted Ratios", gac, gac0, ratios, l_csv);
							}
						}
					}
				}
				int n = ratios_avg.Count;
				// Averages and errors are computed only when at least two chips contributed.
				if(n > 1)
				{
					double[] error_max = new double[n];
					double[] error_std = new double[n];
					double[,] averaged = GetRatioStatistics(ratios_avg, error_max, error_std);
					
					string str = "";
					// Each row is inserted at the top, so the final order is Chip Barcode, Max
					// Error, Std Error and a blank line, ahead of the per-chip blocks; the
					// averaged block is appended last.
					l_csv.Insert(0, string.Copy(str));
					str = "Std Error";
					for(int i=0; i<n; i++)
					{
						str += Utilities.CSVDelimitor() + error_std[i].ToString("0.000");
					}
					l_csv.Insert(0, string.Copy(str));
					str = "Max Error";
					for(int i=0; i<n; i++)
					{
						str += Utilities.CSVDelimitor() + error_max[i].ToString("0.000");
					}
					l_csv.Insert(0, string.Copy(str));
					str = "Chip Barcode";
					for(int i=0; i<n; i++)
					{
						str += Utilities.CSVDelimitor() + chipbarcodes[i];
					}
					l_csv.Insert(0, string.Copy(str));
					csvRatio("All Chips", "Average Fitted Ratios", null, null, averaged, l_csv);
				}
			}
			else
			{
				if(GetGacForRatios(chipBarcode, PassiveRef, out gac0, out l_gacs))
				{
					foreach(GainAtColor gac in l_gacs)
					{
						// Here Reporter may be ALL, in any letter case, to export every
						// non-reference calibration of the chip.
						if(Reporter.ToUpper() == "ALL" || Reporter == gac.Name)
						{
							SurfaceModel sm = GetSurfModel(chipBarcode, gac.DyeUsed, gac0.DyeUsed);
							double[,] ratios = GetRatios(gac, gac0);
							double[,,] locs = GetLocs(gac, gac0);
							double[,] fitRatios = GetFittedRatio(sm, locs);
							
							csvRatio(chipBarcode, "Ratios", gac, gac0, ratios, l_csv);
							csvRatio(chipBarcode, "Fitted Ratios", gac, gac0, fitRatios, l_csv);
						}
					}
				}
			}
			// Any block from csvRatio adds at least two lines, so the file is created, replacing
			// an existing one, only when something was exported.
			if(l_csv.Count > 1)
			{
				FileStream fs = new FileStream(FileName,FileMode.Create);
				StreamWriter sw = new StreamWriter(fs);
				
				foreach(string line in l_csv)
				{
					sw.WriteLine(line);
				}
				sw.Close();	fs.Close();
				ok = true;
			}
			return ok;
		}

		double[,] GetRatioStatistics(System.Collections.ArrayList l_ratios, double[] error_max, double[] error_std)
		{
			double[,] ave_ratios = null;
			int xn=0;	int yn=0;
			
			// The grid size is taken from the first grid, and every other grid must be at least
			// that large.
			for(int k=0; k<l_ratios.Count; k++)
			{
				double[,] ratios = l_ratios[k] as double[,];
				if(ave_ratios == null)
				{
					xn = ratios.GetLength(0);
					yn = ratios.GetLength(1);
					ave_ratios = new double[xn,yn];
					for(int i=0; i<xn; i++)
					{
						for(int j=0; j<yn; j++)
							ave_ratios[i,j] = 0.0;
					}
				}
				for(int i=0; i<xn; i++)
				{
					for(int j=0; j<yn; j++)
						ave_ratios[i,j] += ratios[i,j];
				}
			}
			for(int i=0; i<xn; i++)
			{
				for(int j=0; j<yn; j++)
					ave_ratios[i,j] /= l_ratios.Count;
			}
			
			// For each chip, error_max is the largest absolute difference from the average and
			// error_std is the root mean square difference. For example, values 1.0 and 1.2 at one
			// well average 1.1, and each differs from it by 0.1.
			for(int k=0; k<l_ratios.Count; k++)
			{
				double[,] ratios = l_ratios[k] as double[,];
				error_max[k] = 0.0;
				error_std[k] = 0.0;
				for(int i=0; i<xn; i++)
				{
					for(int j=0; j<yn; j++)
					{
						error_max[k] = Math.Max(error_max[k], Math.Abs(ratios[i,j]-ave_ratios[i,j]));
						error_std[k] += (ratios[i,j]-ave_ratios[i,j])*(ratios[i,j]-ave_ratios[i,j]);
					}
				}
				error_std[k] = Math.Sqrt(error_std[k]/(xn*yn));
			}
			return ave_ratios;
		}

		private void csvRatio(string bc, string ratio_name,
						GainAtColor r_gac, GainAtColor p_gac,
						double[,] ratios, List<string> l_csv)
		{
			string str = "";
			if(p_gac != null && r_gac != null)
				str = bc + Utilities.CSVDelimitor() + ratio_name + Utilities.CSVDelimitor() + r_gac.Name + Utilities.CSVDelimitor() + p_gac.Name;
			else
				str = bc + Utilities.CSVDelimitor() + ratio_name;
			l_csv.Add(string.Copy(str));
			
			// Each CSV line holds one value of the second index, with the first index running
			// across it. Every value is followed by a delimiter, and a blank line ends the block.
			int xn = ratios.GetLength(1);
			int yn = ratios.GetLength(0);
			
			for(int ii=0; ii<xn; ii++)
			{
				str = "";		
				for(int jj=0; jj<yn; jj++)
					str += ratios[jj,ii].ToString("0.000")+Utilities.CSVDelimitor();
				l_csv.Add(string.Copy(str));
			}
			str = "";
			l_csv.Add(string.Copy(str));
		}
		
		// Only used by internal functions
		private bool GetRatioAndLocs(string chipbarcode, Dye reporter_dye, Dye passiveref_dye,
								out double[,] ratios, out double[,,] locs)
		{
			GainAtColor gac1 = null;
			GainAtColor gac2 = null;
			ratios = null;
			locs   = null;
			
			if(!GetMatchGAC(chipbarcode, reporter_dye, passiveref_dye, out gac1, out gac2))
				return false;
			
			// Get the Ratios  g1/g2
			ratios = GetRatios(gac1, gac2);
			
			// Do not care about X and Y now
			locs = GetLocs(gac1, gac2);
			
			return true;
		}
		
		double[,] GetRatios(GainAtColor r_gac, GainAtColor p_gac)
		{
			double[,]   ratios = new double[r_gac.xn, r_gac.yn];

			// First, get the ratios a * s1(x,y) / a * s2(x,y) = s1(x,y) / s2(x,y)
			// s1(x,y) = Gain * (Gray - offset)
			// GaussianNormalized Gain -> avearage is 1.0
			double ave = 0.0;
			for(int i=0; i<r_gac.xn; i++)
			{
				for(int j=0; j<r_gac.yn; j++)
				{
					ratios[i,j] = r_gac.gains[i,j] / p_gac.gains[i,j];
					ave += ratios[i,j];
				}
			}
			// Dividing by the mean ratio sets the mean to 1; for example, ratios 0.9, 1.1 and 1.3
			// become 0.818, 1 and 1.182. Both grids are walked with r_gac's size, so p_gac's grid
			// must be at least as large.
			ave /= (r_gac.xn * r_gac.yn);

			for(int i=0; i<r_gac.xn; i++)
			{
				for(int j=0; j<r_gac.yn; j++)
					ratios[i,j] /= ave;
			}
			
			return ratios;			
		}
		
		private double[,,]GetLocs(GainAtColor r_gac, GainAtColor p_gac)
		{
			double[,,]   locs = new double[r_gac.xn, r_gac.yn, 2];
			
			for(int i=0; i<r_gac.xn; i++)
			{
				for(int j=0; j<r_gac.yn; j++)
				{
					// Each location is the midpoint of the two calibrations' well positions, so
					// x_loc and y_loc must be filled on both.
					locs[i,j,0] = (p_gac.x_loc[i,j]+r_gac.x_loc[i,j])/2.0;
					locs[i,j,1] = (p_gac.y_loc[i,j]+r_gac.y_loc[i,j])/2.0;
				}
			}
			
			return locs;
		}
		
		private double[,] GetFittedRatio(SurfaceModel sm, double[,,] locs)
		{
			int xn = locs.GetLength(0);
			int yn = locs.GetLength(1);
			
			double[,] ratios = new double[xn, yn];
			
			double ave = 0.0;
			for(int i=0; i<xn; i++)
			{
				for(int j=0; j<yn; j++)
				{
					// The surface model is evaluated at each location, and the results are
					// rescaled to mean 1, the same way as the raw ratios.
					ratios[i,j] = sm.Calc(locs[i,j,0], locs[i,j,1]);
					ave += ratios[i,j];
				}
			}
			ave /= (xn*yn);
			for(int i=0; i<xn; i++)
			{
				for(int j=0; j<yn; j++)
					ratios[i,j] /= ave;
			}
			
			return ratios;
		}
		
		bool GetGacForRatios(string chipBarcode, string PassiveRef,
						out GainAtColor p_gac, out List<GainAtColor> l_gacs)
		{
			l_gacs = null;
			p_gac = null;
			
			foreach(GainAtColor gac in lCals)
			{
				// The passive reference is the first calibration of the chip whose Name equals
				// PassiveRef, and every other calibration of that chip is a reporter candidate.
				// The method returns false if either is missing.
				if(gac.Barcode == chipBarcode && gac.Name == PassiveRef)
				{
					p_gac = gac;
					break;
				}
			}
			if(p_gac == null)
				return false;
			
			l_gacs = new List<GainAtColor>();
			foreach(GainAtColor gac in lCals)
			{
				if(gac.Barcode == chipBarcode && gac.Name != PassiveRef)
				{
					l_gacs.Add(gac);
				}
			}
			if(l_gacs.Count < 1)
				return false;

			return true;			
		}
					
		bool GetMatchGAC(string chipbarcode, Dye dye1, Dye dye2, out GainAtColor gac1, out GainAtColor gac2)
		{ 
			gac1 = gac2 = null;
			foreach(GainAtColor gac01 in lCals)
			{
				// An empty barcode lets any chip match; the second calibration must come from the
				// same system and chip as the first.
				if(	string.IsNullOrEmpty(chipbarcode) ||
					gac01.Barcode == chipbarcode)
				{
					// Matching uses the rounded excitation and emission wavelengths. A null dye
					// gives 0, so it matches only calibrations whose wavelengths also read 0.
					if(gac01.EmWaveLength == gac01.GetDyeEmWaveLength(dye1) &&
						gac01.ExWaveLength == gac01.GetDyeExWaveLength(dye1))
					{
						foreach(GainAtColor gac02 in lCals)
						{
							if(gac02.EmWaveLength == gac02.GetDyeEmWaveLength(dye2) &&
								gac02.ExWaveLength == gac02.GetDyeExWaveLength(dye2) &&
								gac01.SystemID == gac02.SystemID &&
								gac01.Barcode == gac02.Barcode)
							{
								gac1 = gac01;
								gac2 = gac02;
								return true;
							}
						}
					}
				}
			}
			return false;
		}
	}
}
