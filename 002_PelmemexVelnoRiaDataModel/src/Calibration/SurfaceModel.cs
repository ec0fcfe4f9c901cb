// A smooth surface fitted to values measured at scattered positions, written from its caller
// SystemCalibrationDB: a least-squares 2D polynomial of degree 3 in the positions (scaled to the
// image size) through the given values.
using System;

namespace Pelmemex.VelnoRia.DataModel
{
	public class SurfaceModel
	{
		private readonly double width;
		private readonly double height;
		private readonly int degree;
		private readonly double[] coefficients;

		/// <param name="values">value at each grid point [i,j]</param>
		/// <param name="locs">position of each grid point: [i,j,0] = x, [i,j,1] = y</param>
		public SurfaceModel(int w, int h, ref double[,] values, ref double[,,] locs, CalculationType calc, SurfaceType surface)
		{
			width = w > 0 ? w : 1;
			height = h > 0 ? h : 1;
			degree = 3;

			int xn = values.GetLength(0);
			int yn = values.GetLength(1);
			int nTerms = (degree + 1) * (degree + 2) / 2;
			double[,] ata = new double[nTerms, nTerms];
			double[] atb = new double[nTerms];
			for (int i = 0; i < xn; i++)
			{
				for (int j = 0; j < yn; j++)
				{
					double[] t = Terms(locs[i, j, 0], locs[i, j, 1]);
					for (int r = 0; r < nTerms; r++)
					{
						atb[r] += t[r] * values[i, j];
						for (int c = 0; c < nTerms; c++)
							ata[r, c] += t[r] * t[c];
					}
				}
			}
			coefficients = SolveSymmetric(ata, atb);
		}

		/// <summary>The fitted value at position (x, y).</summary>
		public double Calc(double x, double y)
		{
			double[] t = Terms(x, y);
			double v = 0.0;
			for (int k = 0; k < t.Length; k++)
				v += coefficients[k] * t[k];
			return v;
		}

		/// <summary>Monomials x^a * y^b with a + b &lt;= degree, positions scaled to [0,1].</summary>
		private double[] Terms(double x, double y)
		{
			double u = x / width;
			double v = y / height;
			double[] t = new double[(degree + 1) * (degree + 2) / 2];
			int k = 0;
			for (int total = 0; total <= degree; total++)
				for (int b = 0; b <= total; b++)
					t[k++] = Math.Pow(u, total - b) * Math.Pow(v, b);
			return t;
		}

		/// <summary>Gaussian elimination with partial pivoting; a term with no support gets 0.</summary>
		private static double[] SolveSymmetric(double[,] a, double[] b)
		{
			int n = b.Length;
			double[,] m = (double[,])a.Clone();
			double[] r = (double[])b.Clone();
			int[] pivotCol = new int[n];
			for (int col = 0; col < n; col++)
			{
				int p = col;
				for (int row = col + 1; row < n; row++)
					if (Math.Abs(m[row, col]) > Math.Abs(m[p, col]))
						p = row;
				if (Math.Abs(m[p, col]) < 1e-12)
					continue;
				if (p != col)
				{
					for (int c = 0; c < n; c++) { double tmp = m[p, c]; m[p, c] = m[col, c]; m[col, c] = tmp; }
					double tr = r[p]; r[p] = r[col]; r[col] = tr;
				}
				for (int row = 0; row < n; row++)
				{
					if (row == col) continue;
					double f = m[row, col] / m[col, col];
					if (f == 0.0) continue;
					for (int c = col; c < n; c++)
						m[row, c] -= f * m[col, c];
					r[row] -= f * r[col];
				}
			}
			double[] x = new double[n];
			for (int i = 0; i < n; i++)
				x[i] = Math.Abs(m[i, i]) < 1e-12 ? 0.0 : r[i] / m[i, i];
			return x;
		}
	}
}
