// Chamber intensities of a run's images, as the calibration classes read them:
// m_data[cycle, color].m_data[x, y] holds the mean intensity and the chamber's pixel position.
using System;

namespace Pelmemex.VelnoRia.DataModel.AnalysisDataType
{
	[Serializable]
	public struct BoxData
	{
		public double ave;
		public int wellx;
		public int welly;
	}

	[Serializable]
	public class C2DBoxData
	{
		public BoxData[,] m_data;

		public C2DBoxData(int xn, int yn)
		{
			m_data = new BoxData[xn, yn];
		}
	}

	[Serializable]
	public class C2D2DBoxData
	{
		public C2DBoxData[,] m_data;

		public C2D2DBoxData(int cycles, int colors)
		{
			m_data = new C2DBoxData[cycles, colors];
		}
	}
}
