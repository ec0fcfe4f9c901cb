// Stand-in for the DotNetMatrix library (not served by any package registry): only the member
// its callers use, LeastSquareSolver.Solve, written from those callers. It does the real
// arithmetic: a least-squares polynomial fit.
using System;

namespace DotNetMatrix
{
	public class LeastSquareSolver
	{
		/// <summary>
		/// Fits y = c0 + c1*x + ... + c[order]*x^order to the points by least squares (normal
		/// equations solved by Gaussian elimination) and returns c0..c[order], lowest power first.
		/// </summary>
		public static double[] Solve(double[] x, double[] y, int order)
		{
			if (x == null || y == null || x.Length != y.Length)
				throw new ArgumentException("x and y must have the same length");
			if (order < 0)
				throw new ArgumentOutOfRangeException("order");
			int n = order + 1;
			double[,] a = new double[n, n + 1];
			for (int k = 0; k < x.Length; k++)
			{
				double[] p = new double[2 * order + 1];
				p[0] = 1.0;
				for (int i = 1; i < p.Length; i++)
					p[i] = p[i - 1] * x[k];
				for (int r = 0; r < n; r++)
				{
					for (int c = 0; c < n; c++)
						a[r, c] += p[r + c];
					a[r, n] += p[r] * y[k];
				}
			}
			for (int col = 0; col < n; col++)
			{
				int piv = col;
				for (int r = col + 1; r < n; r++)
					if (Math.Abs(a[r, col]) > Math.Abs(a[piv, col]))
						piv = r;
				if (a[piv, col] == 0.0)
					throw new InvalidOperationException("Matrix is rank deficient.");
				for (int c = 0; c <= n; c++) { double t = a[piv, c]; a[piv, c] = a[col, c]; a[col, c] = t; }
				for (int r = 0; r < n; r++)
				{
					if (r == col) continue;
					double f = a[r, col] / a[col, col];
					for (int c = col; c <= n; c++)
						a[r, c] -= f * a[col, c];
				}
			}
			double[] result = new double[n];
			for (int i = 0; i < n; i++)
				result[i] = a[i, n] / a[i, i];
			return result;
		}
	}
}
