/*
 * Packs up to four coefficients (A to D) into an array, for a base board and for each of its RTD
 * sensors. Calling Update on the board refreshes its own X array and then the Y array of every
 * entry in Sensors. X and Y are only rebuilt by Update, so they stay stale after A to D change
 * until Update is called again.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FirmwareInterface
{
    public class BaseBoardRTDSensorConfiguration
    {
        public int Index { get; set; }
        public double A { get; set; }
        public double B { get; set; }
        public double C { get; set; }
        public double D { get; set; }
        public double[] Y;

        /// <summary>
        /// The length of Y is one past the last coefficient above 1, and earlier coefficients at or
        /// below 1 stay 0 in the array. For A=2, B=0.5, C=3, D=0 the result is {2, 0, 3}. With no
        /// coefficient above 1, Y is empty.
        /// </summary>
        public void Update()
        {
            int count = 0;
            if (A > 1)
                count = 1;
            if (B > 1)
                count = 2;
            if (C > 1)
                count = 3;
            if (D > 1)
                count = 4;
            Y = new double[count];
            if (A > 1)
                Y[0] = A;
            if (B > 1)
                Y[1] = B;
            if (C > 1)
                Y[2] = C;
            if (D > 1)
                Y[3] = D;
        }
    }

    public class BaseBoardConfiguration
    {
        public DateTime CalibrationDate { get; set; }
        private List<BaseBoardRTDSensorConfiguration> sensors = new List<BaseBoardRTDSensorConfiguration>();
        public List<BaseBoardRTDSensorConfiguration> Sensors { get { return sensors; } }
        public double A { get; set; }
        public double B { get; set; }
        public double C { get; set; }
        public double D { get; set; }
        public double[] X;

        /// <summary>
        /// Builds X from A to D by the same rule as the sensor Update, then updates every sensor in
        /// the list.
        /// </summary>
        public void Update()
        {
            int count = 0;
            if (A > 1)
                count = 1;
            if (B > 1)
                count = 2;
            if (C > 1)
                count = 3;
            if (D > 1)
                count = 4;
            X = new double[count];
            if (A > 1)
                X[0] = A;
            if (B > 1)
                X[1] = B;
            if (C > 1)
                X[2] = C;
            if (D > 1)
                X[3] = D;
            foreach (var a in sensors)
                a.Update();
        }
    }
}
