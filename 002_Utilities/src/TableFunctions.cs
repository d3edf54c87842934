/*
 * Static numeric helpers over plain arrays. One does a clamped piecewise-linear lookup from an
 * axis table into a values table. Others fill the points between two indices by linear
 * interpolation along a scale array, or extend a series past two or three known points by linear
 * or quadratic extrapolation. The rest find the largest or smallest entry of one- or
 * two-dimensional int or double arrays. The methods share no state, and each reads only the arrays
 * passed to it.
 */
using System;

namespace GALRILOR.Math
{
  public class TableFunctions
  {
    /// <summary>
    /// The private constructor prevents instances, since every member is static.
    /// </summary>
    private TableFunctions()
    {
    }

    /// <summary>
    /// Expects pAxisTable in ascending order and at least as long as pValuesTable. Inputs outside
    /// the axis range clamp to the first or last value. Inside the range, the code finds the
    /// bracketing pair and blends linearly. Example: axis {0,10,20}, values {100,200,400}, x=15
    /// gives i=1, fraction 0.5 and result 300; x=-5 gives 100; x=25 gives 400.
    /// </summary>
    public static double FindAssociatedTableValue(double dAxisRealValue, double[] pAxisTable, double[] pValuesTable)
    {
      double fraction = 0.0;
      int upperIndex = 0;
      int lowerIndex = 0;
      // The loop bounds and the upper clamp use the values table's length to index the axis as
      // well.
      int length = pValuesTable.Length;
      if (dAxisRealValue <= pAxisTable[0])
      {
        lowerIndex = 0;
        upperIndex = 0;
      }
      else if (dAxisRealValue >= pAxisTable[length - 1])
      {
        lowerIndex = length - 1;
        upperIndex = length - 1;
      }
      else
      {
        for (int i = 0; i < length - 1; ++i)
        {
          double lowerAxisValue = pAxisTable[i];
          double upperAxisValue = pAxisTable[i + 1];
          // An exact hit on an axis point leaves fraction at 0, so the result is that point's
          // value.
          if (dAxisRealValue == lowerAxisValue)
          {
            lowerIndex = i;
            upperIndex = i;
            break;
          }
          if (dAxisRealValue > lowerAxisValue && dAxisRealValue < upperAxisValue)
          {
            lowerIndex = i;
            upperIndex = i + 1;
            fraction = (dAxisRealValue - lowerAxisValue) / (upperAxisValue - lowerAxisValue);
            break;
          }
        }
      }
      double lowerValue = pValuesTable[lowerIndex];
      // When both indices are equal the difference is zero, so fraction has no effect.
      return (pValuesTable[upperIndex] - lowerValue) * fraction + lowerValue;
    }

    /// <summary>
    /// Returns the values for the indices strictly between iStartIndex and iEndIndex, on the
    /// straight line from dStartValue to dEndValue measured in scale coordinates, so uneven spacing
    /// is respected. Example: scale {0,1,3,4}, indices 0 to 3, values 0 to 8 give slope 2 and
    /// results 2 and 6 for indices 1 and 2. Adjacent or reversed indices yield null.
    /// </summary>
    public static double[] Interpolate(int iStartIndex, int iEndIndex, double dStartValue, double dEndValue, double[] pScaleArray)
    {
      int count = iEndIndex - iStartIndex - 1;
      if (count < 1)
        return null;
      double[] values = new double[count];
      double slope = (dEndValue - dStartValue) / (pScaleArray[iEndIndex] - pScaleArray[iStartIndex]);
      int firstIndex = iStartIndex + 1;
      for (int i = 0; i < count; ++i)
      {
        int scaleIndex = firstIndex + i;
        values[i] = (pScaleArray[scaleIndex] - pScaleArray[iStartIndex]) * slope + dStartValue;
      }
      return values;
    }

    /// <summary>
    /// Fits a line through (scale[start], dY1) and the neighbouring point at start+1, or start-1
    /// when bReverse. It then evaluates that line from start+2 up to iEndIndex, or from start-2
    /// down to iEndIndex. Example: scale {0,1,2,3}, start 0, end 3, dY1=5, dY2=7 give slope 2 and
    /// intercept 5, so the results are 9 and 11.
    /// </summary>
    public static double[] LinearExtrapolate(int iStartIndex, int iEndIndex, double dY1, double dY2, double[] pScaleArray, bool bReverse)
    {
      // Subtracting one leaves out the second fitting point, so the output reaches exactly to
      // iEndIndex.
      int count = bReverse ? iStartIndex - iEndIndex - 1 : iEndIndex - iStartIndex - 1;
      if (count < 1)
        return null;
      double x1 = pScaleArray[iStartIndex];
      double x2 = bReverse ? pScaleArray[iStartIndex - 1] : pScaleArray[iStartIndex + 1];
      double slope = (dY1 - dY2) / (x1 - x2);
      double intercept = dY1 - slope * x1;
      double[] values = new double[count];
      // Decremented on every pass, but read only in reverse mode.
      int reverseIndex = iStartIndex - 2;
      for (int i = 0; i < count; ++i)
      {
        int scaleIndex = bReverse ? reverseIndex : iStartIndex + i + 2;
        values[i] = pScaleArray[scaleIndex] * slope + intercept;
        --reverseIndex;
      }
      return values;
    }

    /// <summary>
    /// Fits a parabola y = a·x² + b·x + c through three consecutive scale points from iStartIndex,
    /// stepping backwards when bReverse. It evaluates the parabola from the fourth point through
    /// iEndIndex. Example: x = 0,1,2 with y = 0,1,4 give a=1, b=0, c=0, so x=3 yields 9.
    /// </summary>
    public static double[] QuadraticExtrapolate(int iStartIndex, int iEndIndex, double dY1, double dY2, double dY3, double[] pScaleArray, bool bReverse)
    {
      int count = bReverse ? iStartIndex - iEndIndex - 2 : iEndIndex - iStartIndex - 2;
      if (count < 1)
        return null;
      double x1 = pScaleArray[iStartIndex];
      double x2;
      double x3;
      if (bReverse)
      {
        x2 = pScaleArray[iStartIndex - 1];
        x3 = pScaleArray[iStartIndex - 2];
      }
      else
      {
        x2 = pScaleArray[iStartIndex + 1];
        x3 = pScaleArray[iStartIndex + 2];
      }
      double dx31 = x3 - x1;
      double dy21 = dY2 - dY1;
      double dx21 = x2 - x1;
      // Elimination: the first two points give b in terms of a, and substituting that into the
      // third point's equation leaves a alone. Duplicate x values among the three points divide by
      // zero.
      double a = (dY3 - dY1 - dy21 * dx31 / dx21) / (System.Math.Pow(x3, 2.0) - System.Math.Pow(x1, 2.0) - (System.Math.Pow(x2, 2.0) - System.Math.Pow(x1, 2.0)) * dx31 / dx21);
      double b = (dy21 - (System.Math.Pow(x2, 2.0) - System.Math.Pow(x1, 2.0)) * a) / dx21;
      // c follows from requiring the curve to pass through the first point.
      double c = dY1 - System.Math.Pow(x1, 2.0) * a - b * x1;
      double[] values = new double[count];
      int i = 0;
      if (0 < count)
      {
        int reverseIndex = iStartIndex - 3;
        do
        {
          double x = pScaleArray[bReverse ? reverseIndex : iStartIndex + i + 3];
          values[i] = System.Math.Pow(x, 2.0) * a + x * b + c;
          ++i;
          --reverseIndex;
        }
        while (i < count);
      }
      return values;
    }

    /// <summary>
    /// Seeds the maximum with [0,0] and scans every row and column. An array with either dimension
    /// zero throws System.Exception before the scan.
    /// </summary>
    public static int TableMax(int[,] pTable)
    {
      int val1 = pTable.GetLength(0) > 0 && pTable.GetLength(1) > 0 ? pTable[0, 0] : throw new System.Exception("Trying to Get a TableMax for an empty array");
      int index1 = 0;
      if (0 < pTable.GetLength(0))
      {
        do
        {
          int index2 = 0;
          if (0 < pTable.GetLength(1))
          {
            int num;
            do
            {
              num = pTable[index1, index2];
              if (num > val1)
                val1 = num;
              ++index2;
            }
            while (index2 < pTable.GetLength(1));
          }
          ++index1;
        }
        while (index1 < pTable.GetLength(0));
      }
      return val1;
    }

    /// <summary>
    /// The one-dimensional form throws System.Exception on an empty array, otherwise it returns the
    /// largest element.
    /// </summary>
    public static int TableMax(int[] pTable)
    {
      if (pTable.Length <= 0)
        throw new System.Exception("Trying to Get a TableMax for an empty array");
      int val1 = pTable[0];
      int index1 = 0;
      if (0 < pTable.Length)
      {
        do
        {
          int num = pTable[index1];
          if (num > val1)
            val1 = num;
          ++index1;
        }
        while (index1 < pTable.Length);
      }
      return val1;
    }

    /// <summary>
    /// Same scan over a double matrix; the comparison uses &gt;, so NaN entries never replace the
    /// running maximum.
    /// </summary>
    public static double TableMax(double[,] pTable)
    {
      double val1 = pTable.GetLength(0) > 0 && pTable.GetLength(1) > 0 ? pTable[0, 0] : throw new System.Exception("Trying to Get a TableMax for an empty array");
      int index1 = 0;
      if (0 < pTable.GetLength(0))
      {
        do
        {
          int index2 = 0;
          if (0 < pTable.GetLength(1))
          {
            double num;
            do
            {
              num = pTable[index1, index2];
              if (num > val1)
                val1 = num;
              ++index2;
            }
            while (index2 < pTable.GetLength(1));
          }
          ++index1;
        }
        while (index1 < pTable.GetLength(0));
      }
      return val1;
    }

    public static double TableMax(double[] pTable)
    {
      if (pTable.Length <= 0)
        throw new System.Exception("Trying to Get a TableMax for an empty array");
      double val1 = pTable[0];
      int index1 = 0;
      if (0 < pTable.Length)
      {
        do
        {
          double num = pTable[index1];
          if (num > val1)
            val1 = num;
          ++index1;
        }
        while (index1 < pTable.Length);
      }
      return val1;
    }

    /// <summary>
    /// Mirrors TableMax with a &lt; comparison; an empty dimension throws.
    /// </summary>
    public static int TableMin(int[,] pTable)
    {
      int val1 = pTable.GetLength(0) > 0 && pTable.GetLength(1) > 0 ? pTable[0, 0] : throw new System.Exception("Trying to Get a TableMin for an empty array");
      int index1 = 0;
      if (0 < pTable.GetLength(0))
      {
        do
        {
          int index2 = 0;
          if (0 < pTable.GetLength(1))
          {
            int num;
            do
            {
              num = pTable[index1, index2];
              if (num < val1)
                val1 = num;
              ++index2;
            }
            while (index2 < pTable.GetLength(1));
          }
          ++index1;
        }
        while (index1 < pTable.GetLength(0));
      }
      return val1;
    }

    /// <summary>
    /// Mirrors the one-dimensional TableMax with &lt;, and throws on an empty array.
    /// </summary>
    public static int TableMin(int[] pTable)
    {
      if (pTable.Length <= 0)
        throw new System.Exception("Trying to Get a TableMin for an empty array");
      int val1 = pTable[0];
      int index1 = 0;
      if (0 < pTable.Length)
      {
        do
        {
          int num = pTable[index1];
          if (num < val1)
            val1 = num;
          ++index1;
        }
        while (index1 < pTable.Length);
      }
      return val1;
    }

    /// <summary>
    /// The double matrix minimum, seeded from [0,0].
    /// </summary>
    public static double TableMin(double[,] pTable)
    {
      double val1 = pTable.GetLength(0) > 0 && pTable.GetLength(1) > 0 ? pTable[0, 0] : throw new System.Exception("Trying to Get a TableMin for an empty array");
      int index1 = 0;
      if (0 < pTable.GetLength(0))
      {
        do
        {
          int index2 = 0;
          if (0 < pTable.GetLength(1))
          {
            double num;
            do
            {
              num = pTable[index1, index2];
              if (num < val1)
                val1 = num;
              ++index2;
            }
            while (index2 < pTable.GetLength(1));
          }
          ++index1;
        }
        while (index1 < pTable.GetLength(0));
      }
      return val1;
    }

    /// <summary>
    /// The one-dimensional double minimum; ties keep the first value found.
    /// </summary>
    public static double TableMin(double[] pTable)
    {
      if (pTable.Length <= 0)
        throw new System.Exception("Trying to Get a TableMin for an empty array");
      double val1 = pTable[0];
      int index1 = 0;
      if (0 < pTable.Length)
      {
        do
        {
          double num = pTable[index1];
          if (num < val1)
            val1 = num;
          ++index1;
        }
        while (index1 < pTable.Length);
      }
      return val1;
    }
  }
}
