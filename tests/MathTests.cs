/*
 * Checks TableFunctions against small hand-worked tables for lookup, interpolation, extrapolation
 * and min/max, and checks that the equation parser accepts only names it was given and evaluates
 * with the variables an equation uses.
 */
using System;
using GALRILOR.Math;
using Xunit;

namespace Tests
{
	public class MathTests
	{
		private static readonly double[] Axis = { 0, 10, 20 };
		private static readonly double[] Values = { 0, 100, 400 };
		private static readonly double[] Scale = { 0, 1, 2, 3, 4 };

		[Fact]
		public void FindAssociatedTableValueInterpolatesAndClamps()
		{
			// The lookup is linear between neighbouring axis points: 15 lies halfway between 100
			// and 400, giving 250, and points outside the axis clamp to the end values.
			Assert.Equal(50, TableFunctions.FindAssociatedTableValue(5, Axis, Values));
			Assert.Equal(250, TableFunctions.FindAssociatedTableValue(15, Axis, Values));
			Assert.Equal(100, TableFunctions.FindAssociatedTableValue(10, Axis, Values));
			Assert.Equal(0, TableFunctions.FindAssociatedTableValue(-5, Axis, Values));
			Assert.Equal(400, TableFunctions.FindAssociatedTableValue(25, Axis, Values));
		}

		[Fact]
		public void InterpolateFillsThePointsBetween()
		{
			// Between indices 0 and 3, valued 0 and 60, each inner point is placed by its share of
			// the scale from 0 to 6: 1/6 gives 10 and 4/6 gives 40; adjacent indices leave no
			// inner points, so the result is null.
			Assert.Equal(new double[] { 10, 40 }, TableFunctions.Interpolate(0, 3, 0, 60, new double[] { 0, 1, 4, 6 }));
			Assert.Null(TableFunctions.Interpolate(0, 1, 0, 60, Scale));
		}

		[Fact]
		public void LinearExtrapolateForwardAndReversed()
		{
			// Values 0 and 2 at scale 0 and 1 give a slope of 2, carried on to 4, 6 and 8;
			// reversed, 8 and 6 at scale 4 and 3 carry down to 4, 2, 0; a range of 0 to 1 is
			// refused with null.
			Assert.Equal(new double[] { 4, 6, 8 }, TableFunctions.LinearExtrapolate(0, 4, 0, 2, Scale, false));
			Assert.Equal(new double[] { 4, 2, 0 }, TableFunctions.LinearExtrapolate(4, 0, 8, 6, Scale, true));
			Assert.Null(TableFunctions.LinearExtrapolate(0, 1, 0, 2, Scale, false));
		}

		[Fact]
		public void QuadraticExtrapolateForwardAndReversed()
		{
			// Values 0, 1 and 4 fit the square of the scale, so scale 3 and 4 give 9 and 16;
			// reversed, 16, 9 and 4 give 1 and 0.
			Assert.Equal(new double[] { 9, 16 }, TableFunctions.QuadraticExtrapolate(0, 4, 0, 1, 4, Scale, false));
			Assert.Equal(new double[] { 1, 0 }, TableFunctions.QuadraticExtrapolate(4, 0, 16, 9, 4, Scale, true));
			Assert.Null(TableFunctions.QuadraticExtrapolate(0, 2, 0, 1, 4, Scale, false));
		}

		[Fact]
		public void TableMaxAndMinScanTheWholeTable()
		{
			Assert.Equal(7, TableFunctions.TableMax(new int[] { 3, 7, -2 }));
			Assert.Equal(-2, TableFunctions.TableMin(new int[] { 3, 7, -2 }));
			Assert.Equal(7.5, TableFunctions.TableMax(new double[] { 3, 7.5, -2 }));
			Assert.Equal(-2.5, TableFunctions.TableMin(new double[] { 3, 7, -2.5 }));
			Assert.Equal(9, TableFunctions.TableMax(new int[,] { { 1, 2 }, { 9, -4 } }));
			Assert.Equal(-4, TableFunctions.TableMin(new int[,] { { 1, 2 }, { 9, -4 } }));
			Assert.Equal(9.5, TableFunctions.TableMax(new double[,] { { 1, 2 }, { 9.5, -4 } }));
			Assert.Equal(-4.5, TableFunctions.TableMin(new double[,] { { 1, 2 }, { 9, -4.5 } }));
		}

		[Fact]
		public void TableMaxAndMinOfAnEmptyTableThrow()
		{
			// Assert.Throws matches the exact type, so each empty table must throw a plain
			// Exception.
			Assert.Throws<Exception>(() => TableFunctions.TableMax(new int[0]));
			Assert.Throws<Exception>(() => TableFunctions.TableMin(new double[0]));
			Assert.Throws<Exception>(() => TableFunctions.TableMax(new double[0, 2]));
			Assert.Throws<Exception>(() => TableFunctions.TableMin(new int[2, 0]));
		}

		[Fact]
		public void ParsesAndEvaluatesAnEquation()
		{
			IEquationParser parser = new CUSPParser();
			parser.AddPossibleVariable("x");
			parser.AddPossibleVariable("y");
			parser.AddPossibleVariable("unused");
			parser.AddPossibleConstant("k", 10);

			IEquation equation = parser.Parse("x*2 + y - k");
			IVariableCollection variables = equation.GetVariablesUsed();
			variables["x"].Value = 3;
			variables["y"].Value = 1;

			// Only x and y are returned: the unused variable is left out and k is a constant; y is
			// at index 1, and 3*2 + 1 - 10 evaluates to -3.
			Assert.Equal(2, variables.Count);
			Assert.Equal(1, variables.IndexOf(variables["y"]));
			Assert.Equal(typeof(double), variables[0].Type);
			Assert.Equal(-3.0, Convert.ToDouble(equation.Evaluate(variables)));
		}

		[Fact]
		public void ANameThatWasNeverAddedIsRefused()
		{
			IEquationParser parser = new CUSPParser();
			parser.AddPossibleVariable("x");

			// z was never added, so parsing fails even though x is known.
			Assert.Throws<USP.Express.Pro.Exceptions.ParseException>(() => parser.Parse("x + z"));
		}
	}
}
