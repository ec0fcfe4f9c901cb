/*
 * Holds one dye's per-well gain and offset grids together with the barcode, system ID and
 * acquisition time they belong to, and derives summary figures from them. NormalizeGains rescales
 * the gains to a mean of 1. Name, built from the dye name and the rounded filter wavelengths, is
 * the key the calibration database uses to tell calibrations apart. GetDataStrings fills the same
 * eight columns that GetDataTitles names.
 */
using System;
using System.Drawing;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;

namespace Pelmemex.VelnoRia.DataModel.SystemCalibrations
{
	[Serializable]
	public class GainAtColor
	{
		/// <summary>
		/// An optional linked calibration whose MaxScanShift is merged into the reported scan
		/// shift.
		/// </summary>
		public GainAtColor ScanSysCal = null;
		private	Dye	dye;
		public	string		Barcode;
		public	string		SystemID;
		public	DateTime	AcqTime;
		
		public	int			xn, yn;
		public	double[,]	gains;
		public	double[,]	offsets;

		/// <summary>
		/// Well positions; the constructor does not fill them, so they stay null until set.
		/// </summary>
		public	double[,]	x_loc;
		public	double[,]	y_loc;		
		public	int			MaxScanShift;
		
		public Dye DyeUsed{
			get{ return dye; }
		}
		public string DyeName
		{
			get{
				if(dye == null)
					return "";
				
				// Any dye whose name starts with ROX, in any letter case, is reported as ROX.
				if(dye.Name.ToUpper().StartsWith("ROX"))
					return "ROX";
				return dye.Name;
			}
		}
		
		public int ExWaveLength
		{
			get{
				return GetDyeExWaveLength(dye);
			}
		}
		public int EmWaveLength
		{
			get{
				// Adding 0.5 before truncating rounds a positive wavelength, so 485.5 gives 486
				// and 485.4 gives 485.
				if(dye != null) return (int)(dye.dEmissionFilterWaveLength+0.5);
				return 0;
			}
		}
		/// <summary>
		/// A null d gives 0; wavelengths are rounded to the nearest integer.
		/// </summary>
		public int GetDyeEmWaveLength(Dye d)
		{
			if(d != null) return (int)(d.dEmissionFilterWaveLength+0.5);
			return 0;
		}
		public int GetDyeExWaveLength(Dye d)
		{
			if(d != null) return (int)(d.dExcitationFilterWaveLength+0.5);
			return 0;				
		}
		
		public GainAtColor(int num_x, int num_y, Dye d)
		{
			dye		= d;
			xn		= num_x;
			yn		= num_y;
			gains	= new double[num_x,num_y];
			offsets	= new double[num_x,num_y];
		}
		
		/// <summary>
		/// Divides every gain by the grid mean so the mean becomes 1; for example, gains 2 and 4
		/// become 0.667 and 1.333.
		/// </summary>
		public void NormalizeGains()
		{
			double ave = 0.0;
			for(int i=0; i<xn; i++)
			{
				for(int j=0; j<yn; j++)
					ave += gains[i,j];
			}
			ave /= xn * yn;
			for(int i=0; i<xn; i++)
			{
				for(int j=0; j<yn; j++)
					gains[i,j] /= ave;
			}
		}
		
		public string Name
		{
			// Gives DyeName(excitation-emission), for example ROX(580-623); a null dye gives
			// (0-0).
			get{ return DyeName + "(" + ExWaveLength + "-" + EmWaveLength + ")";}
		}
		
		public static string[] GetDataTitles()
		{
			string[] titles = new string[] {
				"Barcode",
				"Color",
				"Gain Mean",
				"Gain STD",
				"Offset Mean",
				"Offset STD",
				"Scan Shift",
				"Acq Time"
			};
			return titles;
		}

		public string[] GetDataStrings()
		{
			string[] strs = new string[] {
				null, null, null,null,
				null, null, null,
				null
			};
			strs[0] = Barcode;
			strs[1] = Name;
			double mean=0;
			double std=0;
			GetGainMeanAndSTD(ref mean, ref std);
			// The ".000" format drops the leading zero, so 0.5 prints as .500.
			strs[2] = mean.ToString(".000");
			strs[3] = std.ToString(".000");
			
			GetOffsetMeanAndSTD(ref mean, ref std);
			strs[4] = mean.ToString(".0");
			strs[5] = std.ToString(".0");
			
			int max_shift = MaxScanShift;
			if(ScanSysCal != null)
				max_shift = Math.Max(max_shift, ScanSysCal.MaxScanShift);
			strs[6] = max_shift.ToString("");
			
			strs[7] = AcqTime.ToString();
			return strs;
		}
		
		/// <summary>
		/// Population statistics over all wells: the squared deviations are divided by xn*yn, not
		/// xn*yn-1. The method always returns true.
		/// </summary>
		public bool GetGainMeanAndSTD(ref double ave, ref double std)
		{
			ave = 0.0;
			std = 0.0;
			for(int i=0; i<xn; i++)
			{
				for(int j=0; j<yn; j++)
					ave = ave + gains[i,j];
			}
			ave = ave / (xn*yn);
			for(int i=0; i<xn; i++)
			{
				for(int j=0; j<yn; j++)
					std = std + (gains[i,j]-ave)*(gains[i,j]-ave);
			}
			std = Math.Sqrt(std/(xn*yn));
			return true;
		}
		public bool GetOffsetMeanAndSTD(ref double ave, ref double std)
		{
			ave = 0.0;
			std = 0.0;
			for(int i=0; i<xn; i++)
			{
				for(int j=0; j<yn; j++)
					ave = ave + offsets[i,j];
			}
			ave = ave / (xn*yn);
			for(int i=0; i<xn; i++)
			{
				for(int j=0; j<yn; j++)
					std = std + (offsets[i,j]-ave)*(offsets[i,j]-ave);
			}
			std = Math.Sqrt(std/(xn*yn));
			return true;
		}
	}
}
