using System;

namespace GALRILOR.Math
{
  public class TableFunctions
  {
    private TableFunctions()
    {
    }

    public static double FindAssociatedTableValue(double dAxisRealValue, double[] pAxisTable, double[] pValuesTable)
    {
      double num1 = 0.0;
      int index1 = 0;
      int index2 = 0;
      int length = pValuesTable.Length;
      if (dAxisRealValue <= pAxisTable[0])
      {
        index2 = 0;
        index1 = 0;
      }
      else if (dAxisRealValue >= pAxisTable[length - 1])
      {
        index2 = length - 1;
        index1 = length - 1;
      }
      else
      {
        for (int index3 = 0; index3 < length - 1; ++index3)
        {
          double num2 = pAxisTable[index3];
          double num4 = pAxisTable[index3 + 1];
          if (dAxisRealValue == num2)
          {
            index2 = index3;
            index1 = index3;
            break;
          }
          if (dAxisRealValue > num2 && dAxisRealValue < num4)
          {
            index2 = index3;
            index1 = index3 + 1;
            num1 = (dAxisRealValue - num2) / (num4 - num2);
            break;
          }
        }
      }
      double num3 = pValuesTable[index2];
      return (pValuesTable[index1] - num3) * num1 + num3;
    }

    public static double[] Interpolate(int iStartIndex, int iEndIndex, double dStartValue, double dEndValue, double[] pScaleArray)
    {
      int num1 = iEndIndex - iStartIndex - 1;
      if (num1 < 1)
        return (double[]) null;
      double[] numArray = new double[num1];
      double num4 = (dEndValue - dStartValue) / (pScaleArray[iEndIndex] - pScaleArray[iStartIndex]);
      int index1 = iStartIndex + 1;
      for (int num2 = 0; num2 < num1; ++num2)
      {
        int num3 = index1 + num2;
        numArray[num2] = (pScaleArray[num3] - pScaleArray[iStartIndex]) * num4 + dStartValue;
      }
      return numArray;
    }

    public static double[] LinearExtrapolate(int iStartIndex, int iEndIndex, double dY1, double dY2, double[] pScaleArray, bool bReverse)
    {
      int num1 = bReverse ? iStartIndex - iEndIndex - 1 : iEndIndex - iStartIndex - 1;
      if (num1 < 1)
        return (double[]) null;
      double num2 = pScaleArray[iStartIndex];
      double num3 = bReverse ? pScaleArray[iStartIndex - 1] : pScaleArray[iStartIndex + 1];
      double num4 = (dY1 - dY2) / (num2 - num3);
      double num5 = dY1 - num4 * num2;
      double[] numArray = new double[num1];
      int index1 = iStartIndex - 2;
      for (int index2 = 0; index2 < num1; ++index2)
      {
        int index3 = bReverse ? index1 : iStartIndex + index2 + 2;
        numArray[index2] = pScaleArray[index3] * num4 + num5;
        --index1;
      }
      return numArray;
    }

    public static double[] QuadraticExtrapolate(int iStartIndex, int iEndIndex, double dY1, double dY2, double dY3, double[] pScaleArray, bool bReverse)
    {
      int num1 = bReverse ? iStartIndex - iEndIndex - 2 : iEndIndex - iStartIndex - 2;
      if (num1 < 1)
        return (double[]) null;
      double num2 = pScaleArray[iStartIndex];
      double num3;
      double num4;
      if (bReverse)
      {
        num3 = pScaleArray[iStartIndex - 1];
        num4 = pScaleArray[iStartIndex - 2];
      }
      else
      {
        num3 = pScaleArray[iStartIndex + 1];
        num4 = pScaleArray[iStartIndex + 2];
      }
      double num5 = num4 - num2;
      double num6 = dY2 - dY1;
      double num7 = num3 - num2;
      double num8 = (dY3 - dY1 - num6 * num5 / num7) / (System.Math.Pow(num4, 2.0) - System.Math.Pow(num2, 2.0) - (System.Math.Pow(num3, 2.0) - System.Math.Pow(num2, 2.0)) * num5 / num7);
      double num9 = (num6 - (System.Math.Pow(num3, 2.0) - System.Math.Pow(num2, 2.0)) * num8) / num7;
      double num10 = dY1 - System.Math.Pow(num2, 2.0) * num8 - num9 * num2;
      double[] numArray = new double[num1];
      int index1 = 0;
      if (0 < num1)
      {
        int index2 = iStartIndex - 3;
        do
        {
          double num11 = pScaleArray[bReverse ? index2 : iStartIndex + index1 + 3];
          double num12 = System.Math.Pow(num11, 2.0) * num8 + num11 * num9 + num10;
          numArray[index1] = num12;
          ++index1;
          --index2;
        }
        while (index1 < num1);
      }
      return numArray;
    }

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
