using System;

namespace CALTADEX.CalibrationKit.Analysis
{
    /// <summary>
    /// A step wedge: the known values of its steps and the measured mean raw levels of those steps,
    /// fit by a least-squares polynomial from level to value to give a lookup table.
    /// </summary>
    public class StepWedge
    {
        /// <summary>
        /// The known value of each step.
        /// </summary>
        public double[] values
        {
            get;
            set;
        }
        /// <summary>
        /// The measured mean raw level of each step.
        /// </summary>
        public double[] levels
        {
            get;
            set;
        }

        /// <summary>
        /// An empty wedge (for XmlSerializer).
        /// </summary>
        public StepWedge()
        {
        }

        /// <summary>
        /// A wedge with the given step values and measured levels.
        /// </summary>
        public StepWedge(double[] values, double[] levels)
        {
            this.values = values;
            this.levels = levels;
        }

        /// <summary>
        /// The least-squares polynomial of the curve type's degree from level to value, evaluated at
        /// every level 0..65535.
        /// </summary>
        public double[] lookupTable(CurveType curveType)
        {
            int n = (int)curveType + 1;
            const double scale = 65535.0;

            // Normal equations on levels scaled to 0..1: sum x^(i+j) * c_j = sum y * x^i.
            var a = new double[n, n + 1];
            for (int k = 0; k < levels.Length; k++)
            {
                double x = levels[k] / scale;
                for (int i = 0; i < n; i++)
                {
                    for (int j = 0; j < n; j++)
                    {
                        a[i, j] += Math.Pow(x, i + j);
                    }
                    a[i, n] += values[k] * Math.Pow(x, i);
                }
            }

            // Gaussian elimination with partial pivoting.
            for (int col = 0; col < n; col++)
            {
                int pivot = col;
                for (int row = col + 1; row < n; row++)
                {
                    if (Math.Abs(a[row, col]) > Math.Abs(a[pivot, col]))
                    {
                        pivot = row;
                    }
                }
                for (int j = 0; j <= n; j++)
                {
                    double t = a[col, j];
                    a[col, j] = a[pivot, j];
                    a[pivot, j] = t;
                }
                for (int row = col + 1; row < n; row++)
                {
                    double f = a[row, col] / a[col, col];
                    for (int j = col; j <= n; j++)
                    {
                        a[row, j] -= f * a[col, j];
                    }
                }
            }

            // Back substitution for the coefficients.
            var c = new double[n];
            for (int i = n - 1; i >= 0; i--)
            {
                double s = a[i, n];
                for (int j = i + 1; j < n; j++)
                {
                    s -= a[i, j] * c[j];
                }
                c[i] = s / a[i, i];
            }

            // Evaluate the polynomial (Horner) at every level.
            var table = new double[65536];
            for (int level = 0; level < table.Length; level++)
            {
                double x = level / scale;
                double y = 0;
                for (int i = n - 1; i >= 0; i--)
                {
                    y = y * x + c[i];
                }
                table[level] = y;
            }
            return table;
        }
    }
}
