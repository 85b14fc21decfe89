using System;
using System.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing
{
  using Math = System.Math;
  /// <summary>
  /// Chooses an ILineTypeScaler from the linear part of a 3D transform, so line-type pattern
  /// lengths can be scaled to match the drawn geometry, and sums the scaled lengths of polylines.
  /// </summary>
  internal static class LineTypeScalerFactory
  {
    /// <summary>
    /// Only the upper 3x3 block is read, so translation never affects the choice. The columns are
    /// the images of the x, y and z axes, and their squared lengths are the squared scale factors
    /// along those axes.
    /// </summary>
    public static ILineTypeScaler CreateLineTypeScaler(Matrix3D matrix)
    {
      var obj1 = new Vector3D(matrix.M00, matrix.M10, matrix.M20); // obj1 is the first column of matrix, the x vector
      var obj2 = new Vector3D(matrix.M01, matrix.M11, matrix.M21); // obj2 is the second column of matrix, the y vector
      var obj3 = new Vector3D(matrix.M02, matrix.M12, matrix.M22); // obj3 is the third column of matrix, the z vector
      var lengthSquared1 = obj1.GetLengthSquared();//x vector squared length
      var lengthSquared2 = obj2.GetLengthSquared();// y vector squared length
      var lengthSquared3 = obj3.GetLengthSquared();// z vector squared length
      ILineTypeScaler lineTypeScaler;

      // Only x against y and x against z is tested. If x is perpendicular to both, the axis scales
      // can be applied one by one without OCS correction. The y-z angle is not checked.
      if (QUAVIRA.Math.MathUtil.AreApproxEqual(Vector3D.DotProduct(obj1, obj2), 0.0) && QUAVIRA.Math.MathUtil.AreApproxEqual(Vector3D.DotProduct(obj1, obj3), 0.0)) // x vector is perpendicular to the y and z vectors
      {
        // Equal squared lengths mean one scale factor on every axis. For example, columns of
        // length 2 give squared lengths 4, 4 and 4, so the scale is 2.
        if (QUAVIRA.Math.MathUtil.AreApproxEqual(lengthSquared1, lengthSquared2) && QUAVIRA.Math.MathUtil.AreApproxEqual(lengthSquared1, lengthSquared3)) // compares the squared lengths of the x,y and z vectors
        {
          // This is an exact zero test because a degenerate transform gets the scaler that returns
          // 0 for every length. A tiny nonzero length falls through to the uniform case.
          if (lengthSquared1 == 0.0)
            lineTypeScaler = ZeroLineTypeScaler.Instance;
          else if (QUAVIRA.Math.MathUtil.AreApproxEqual(1.0, lengthSquared1))
            lineTypeScaler = UnitLineTypeScaler.Instance;
          else
            lineTypeScaler = new UniformLineTypeScaler(Math.Sqrt(lengthSquared1));
        }
        else
        {
          double foo1 = Math.Sqrt(lengthSquared1);
          double foo2 = Math.Sqrt(lengthSquared2);
          double foo3 = Math.Sqrt(lengthSquared3);
          // Both the lengths and the squared lengths are passed, so the scaler can use the squares
          // in GetLengths without squaring again. Any zero length here makes the scaler's inverse
          // scale infinite.
          lineTypeScaler = new NonUniformLineTypeScaler(new Vector3D(foo1, foo2, foo3), new Vector3D(lengthSquared1, lengthSquared2, lengthSquared3));
        }
      }
      else if (QUAVIRA.Math.MathUtil.AreApproxEqual(lengthSquared1, lengthSquared2) && QUAVIRA.Math.MathUtil.AreApproxEqual(lengthSquared1, lengthSquared3))
      {
        // Like the orthogonal uniform branch, this passes the square root of the squared length
        // as the scale. The matrix must be invertible, because the base class inverts it in
        // its constructor.
        lineTypeScaler = new UniformOcsLineTypeScaler(Math.Sqrt(lengthSquared1), matrix);

      }
      else
      {
        double foo1 = Math.Sqrt(lengthSquared1);
        double foo2 = Math.Sqrt(lengthSquared2);
        double foo3 = Math.Sqrt(lengthSquared3);
        // This branch covers a skewed transform with unequal axis scales. Each column length is
        // used as a per-axis scale, and the matrix is kept for OCS correction.
        lineTypeScaler = new NonUniformOcsLineTypeScaler(new Vector3D(foo1, foo2, foo3), new Vector3D(lengthSquared1, lengthSquared2, lengthSquared3), matrix);

      }
      return lineTypeScaler;
    }

    /// <summary>
    /// Sums the scaled length of every segment. With fewer than two points the result is 0. A
    /// closed polyline adds the segment from the last point back to the first.
    /// </summary>
    public static double GetPolyline2DLength(Polyline2D foo, ILineTypeScaler scaler)
    {
      var zero = 0.0; // Sets zero = 0.0
      if (foo.Count > 1) //if the count of the polyline is greater than 1 enter this condition
      {
        var point2D = foo[0]; // gets the point corresponding to the index 0 of the foo polyline
        for (var index = 1; index < foo.Count; ++index)// incrementing the index by 1. If the index is less than count then enter
        {
          var bar = foo[index]; 
          // Each segment is scaled on its own before adding. For a non-uniform scaler, the total
          // depends on each segment's direction, not only on the unscaled total length.
          zero += scaler.GetScaledLength(bar - point2D);
          point2D = bar;
        }
        if (foo.Closed)
          zero += scaler.GetScaledLength(foo[0] - point2D);
      }
      return zero;
    }

    public static double GetPolyline3DLength(Polyline3D foo, ILineTypeScaler scaler)
    {
      double zero = 0.0;
      if (foo.Count > 1)
      {
        var point3D = foo[0];
        for (var index = 1; index < foo.Count; ++index)
        {
          var bar = foo[index];
          zero += scaler.GetScaledLength(bar - point3D);
          point3D = bar;
        }
        if (foo.Closed)
          zero += scaler.GetScaledLength(foo[0] - point3D);
      }
      return zero;
    }

    /// <summary>
    /// The flag says whether the list is treated as closed. If true, the segment from the last
    /// point back to the first is added.
    /// </summary>
    public static double GetPoint3DListLength(IList<Point3D> foo, bool bar, ILineTypeScaler scaler)
    {
      double zero = 0.0;
      if (foo.Count > 1)
      {
        var point3D = foo[0];
        for (var index = 1; index < foo.Count; ++index)
        {
          var baz = foo[index];
          zero += scaler.GetScaledLength(baz - point3D);
          point3D = baz;
        }
        if (bar)
          zero += scaler.GetScaledLength(foo[0] - point3D);
      }
      return zero;
    }

    /// <summary>
    /// Only the point positions are used. Other per-point data does not change the length.
    /// </summary>
    public static double GetTypedPolyline3DLength(Polyline3DWithTypedPoints foo, ILineTypeScaler scaler)
    {
      double zero = 0.0;
      if (foo.Count > 1)
      {
        var position = foo[0].Position;
        for (var index = 1; index < foo.Count; ++index)
        {
          var bar = foo[index].Position;
          zero += scaler.GetScaledLength(bar - position);
          position = bar;
        }
        if (foo.Closed)
          zero += scaler.GetScaledLength(foo[0].Position - position);
      }
      return zero;
    }

        public static double GetPolyline2D2NLength(Polyline2D2N foo, ILineTypeScaler scaler)
        {
            double zero = 0.0;
            if (foo.Count > 1)//if the count of foo is greater than 1
            {
                Point2D2N point = foo[0];//gets the initial point of the foo polyline
                for (int index = 1; index < foo.Count; ++index)//incrementing the index by one.If the index is less than count then enter this condition.
                {
                    Point2D2N bar = foo[index];
                    zero += scaler.GetScaledLength(bar.Position - point.Position);//calculates the distance between two consecutive points 
                    point = bar;//gets the current point of the polyline
                }
                if (foo.Closed)
                    zero += scaler.GetScaledLength(foo[0].Position - point.Position);/*Gets the source point of the polyline and calculates the distance between the source and the current point and add it to
                                                                                       the sum*/
            }
            return zero;//returns the sum of all the lengths of the polyline
        }

        /// <summary>
        /// Calculate the sum of all the lengths of the polyline
        /// </summary>
        public static double GetPolyline2D2WNLength(Polyline2D2WN foo, ILineTypeScaler scaler)
        {
            double zero = 0.0;
            if (foo.Count > 1) // if the count of foo is greater than 1 then enter this condition
            {
                Point2D2WN point = foo[0]; //Gets the initial point of the foo polyline
                for (int index = 1; index < foo.Count; ++index)//incrementing the index by 1.If the index is less than count then enter this condition
                {
                    Point2D2WN bar = foo[index];
                    zero += scaler.GetScaledLength(bar.Position - point.Position);//calculates the distance between two consecutive points 
                    point = bar;//gets the current point of the polyline
                }
                if (foo.Closed)
                    zero += scaler.GetScaledLength(foo[0].Position - point.Position);/*Gets the source point of the polyline and calculates the distance between the source and the current point and add it to
                                                                                       the sum*/
            }
            return zero;//returns the sum of all the lengths of the polyline
        }

        /// <summary>
        /// Used for a transform that collapses all lengths. Every scaled length is 0, but
        /// GetLengths still reports the true length.
        /// </summary>
        internal class ZeroLineTypeScaler : ILineTypeScaler
    {
      private ZeroLineTypeScaler()
      {
      }

      public double GetScaledLength(Vector2D vector) => 0.0;

      public double GetScaledLength(Vector3D vector) => 0.0;

      public void GetLengths(Vector2D vector, out double trueLength, out double scaledLength)
      {
        trueLength = vector.GetLength();
        scaledLength = 0.0;
      }

      /// <summary>
      /// Returns the zero matrix instead of transforming the input, so anything drawn with this
      /// correction collapses.
      /// </summary>
      public Matrix3D ApplyWcsToOcsCorrection(Matrix3D matrix) => Matrix3D.Zero;

      public static readonly ZeroLineTypeScaler Instance = new ZeroLineTypeScaler();
    }

    internal class UnitLineTypeScaler : ILineTypeScaler
    {
      private UnitLineTypeScaler()
      {
      }

      //calculates the length of the Vector2D vector and return 
      public double GetScaledLength(Vector2D vector) => vector.GetLength();


      public double GetScaledLength(Vector3D vector) => vector.GetLength();


      // Assigning and Setting the trueLength and scaledLength
      public void GetLengths(Vector2D vector, out double trueLength, out double scaledLength)
      {
        trueLength = vector.GetLength();
        scaledLength = trueLength;
      }

      // returns the input
      public Matrix3D ApplyWcsToOcsCorrection(Matrix3D matrix) => matrix;

      public static readonly UnitLineTypeScaler Instance = new UnitLineTypeScaler();
    }


    internal class UniformLineTypeScaler : ILineTypeScaler
    {
      private readonly double scale;
      private readonly double inverseScale;

      /// <summary>
      /// The scale must not be zero, or the inverse becomes infinite. The factory only uses this
      /// class when the squared length is neither exactly 0 nor approximately 1.
      /// </summary>
      public UniformLineTypeScaler(double scale)
      {
        this.scale = scale;
        inverseScale = 1.0 / scale;
      }
      //GetScaledLength = scale * length
      public double GetScaledLength(Vector2D vector) => scale * vector.GetLength();

      //Same for the 3D Vector
      public double GetScaledLength(Vector3D vector) => scale * vector.GetLength();

      // Assigning and Setting the trueLength and scaledLength
      public void GetLengths(Vector2D vector, out double trueLength, out double scaledLength)
      {
        trueLength = vector.GetLength();
        scaledLength = scale * trueLength;
      }

      /// <summary>
      /// Divides every entry of the linear part by the scale, removing the uniform scale so that
      /// only rotation or reflection remains. For example, with scale 2, an entry of 2 becomes 1.
      /// </summary>
      public Matrix3D ApplyWcsToOcsCorrection(Matrix3D matrix) => new Matrix3D(matrix.M00 * inverseScale, matrix.M01 * inverseScale, matrix.M02 * inverseScale, matrix.M10 * inverseScale, matrix.M11 * inverseScale, matrix.M12 * inverseScale, matrix.M20 * inverseScale, matrix.M21 * inverseScale, matrix.M22 * inverseScale);

    }


    internal class UniformOcsLineTypeScaler : WcsOcsCorrectionBase, ILineTypeScaler
    {
      private readonly double scale;

      public UniformOcsLineTypeScaler(double scale, Matrix3D transform)
        : base(transform)
      {
        this.scale = scale;
      }

      public double GetScaledLength(Vector2D vector) => scale * vector.GetLength();

      public double GetScaledLength(Vector3D vector) => scale * vector.GetLength();

      public void GetLengths(Vector2D vector, out double trueLength, out double scaledLength)
      {
        trueLength = vector.GetLength();
        scaledLength = scale * trueLength;
      }
    }

    /// <summary>
    /// For transforms whose x axis is orthogonal to y and z but whose axes have different scales.
    /// Each vector component is multiplied by its axis scale before the length is taken.
    /// </summary>
    internal class NonUniformLineTypeScaler : ILineTypeScaler
    {
      private readonly Vector3D scale;
      private readonly Vector3D scaleSquared;
      private readonly Vector3D inverseScale;

      public NonUniformLineTypeScaler(Vector3D scale, Vector3D scaleSquared)
      {
        this.scale = scale;
        this.scaleSquared = scaleSquared;
        inverseScale = new Vector3D(1.0 / scale.X, 1.0 / scale.Y, 1.0 / scale.Z);
      }

      public double GetScaledLength(Vector2D vector)
      {
        double x = vector.X * scale.X;
        double y = vector.Y * scale.Y;
        return Math.Sqrt(x * x + y * y);
      }

      public double GetScaledLength(Vector3D vector)
      {
        double x = vector.X * scale.X;
        double y = vector.Y * scale.Y;
        double z = vector.Z * scale.Z;
        return Math.Sqrt(x * x + y * y + z * z);
      }

      public void GetLengths(Vector2D vector, out double trueLength, out double scaledLength)
      {
        double x = vector.X;
        double y = vector.Y;
        double num1 = x * x;
        double num2 = y * y;
        trueLength = Math.Sqrt(num1 + num2);
        // The Z scale is ignored here because a 2D vector has no z part. Using the squared scales
        // avoids multiplying each component separately.
        scaledLength = Math.Sqrt(num1 * scaleSquared.X + num2 * scaleSquared.Y);
      }

      /// <summary>
      /// Returns the matrix multiplied by a correction. The correction's first column rescales the
      /// x axis by the ratio of unscaled to scaled x-column length. For example, x column (1,0,0)
      /// with scale.X = 2 gives 0.5. Its second column comes from dot products with the
      /// inverse-scaled unit normal of the scaled x and z columns.
      /// </summary>
      public Matrix3D ApplyWcsToOcsCorrection(Matrix3D matrix)
      {
        Vector3D obj1 = new Vector3D(matrix.M00, matrix.M10, matrix.M20);
        Vector3D vector3D1 = new Vector3D(scale.X * obj1.X, scale.Y * obj1.Y, scale.Z * obj1.Z);
        double num1 = Math.Sqrt(obj1.GetLengthSquared() / vector3D1.GetLengthSquared());
        Vector3D obj2 = new Vector3D(matrix.M02, matrix.M12, matrix.M22);
        Vector3D vector3D2 = new Vector3D(scale.X * obj2.X, scale.Y * obj2.Y, scale.Z * obj2.Z);
        // GetUnit fails or gives non-finite results when the scaled x and z columns are parallel
        // or zero.
        Vector3D unit = Vector3D.CrossProduct(vector3D2, vector3D1).GetUnit();
        Vector3D vector3D3 = new Vector3D(inverseScale.X * unit.X, inverseScale.Y * unit.Y, inverseScale.Z * unit.Z);
        Vector3D vector3D4 = new Vector3D(matrix.M01, matrix.M11, matrix.M21);
        Vector3D vector3D5 = new Vector3D(Vector3D.DotProduct(obj1, vector3D3), Vector3D.DotProduct(vector3D4, vector3D3), Vector3D.DotProduct(obj2, vector3D3));
        Matrix3D matrix3D = new Matrix3D(num1, vector3D5.X, 0.0, 0.0, vector3D5.Y, 0.0, 0.0, vector3D5.Z, 1.0);
        return matrix * matrix3D;
      }
    }

    /// <summary>
    /// Holds a transform and its inverse for the OCS scalers. The inverse is computed once, so the
    /// transform must be invertible when the object is built.
    /// </summary>
    internal abstract class WcsOcsCorrectionBase
    {
      protected Matrix3D transform;
      protected Matrix3D inverseTransform;

      public WcsOcsCorrectionBase(Matrix3D transform)
      {
        this.transform = transform;
        inverseTransform = transform.GetInverse();
      }

      /// <summary>
      /// Works like the non-uniform version but uses the full stored transform instead of per-axis
      /// scales. As in that version, the correction matrix has 0.0 at row 1, column 2.
      /// </summary>
      public Matrix3D ApplyWcsToOcsCorrection(Matrix3D matrix)
      {
        Vector3D obj1 = new Vector3D(matrix.M00, matrix.M10, matrix.M20);
        Vector3D v = transform.Transform(obj1);
        // This is the length ratio of the x column before and after the transform. If the
        // transformed column has zero length, the division gives infinity or NaN.
        double num1 = Math.Sqrt(obj1.GetLengthSquared() / v.GetLengthSquared());
        Vector3D obj2 = new Vector3D(matrix.M02, matrix.M12, matrix.M22);
        Vector3D vector3D1 = transform.Transform(obj2);
        Vector3D interf = inverseTransform.Transform(Vector3D.CrossProduct(vector3D1, v).GetUnit());
        Vector3D vector3D2 = new Vector3D(matrix.M01, matrix.M11, matrix.M21);
        Vector3D vector3D3 = new Vector3D(Vector3D.DotProduct(interf, obj1), Vector3D.DotProduct(interf, vector3D2), Vector3D.DotProduct(interf, obj2));
        Matrix3D matrix3D = new Matrix3D(num1, vector3D3.X, 0.0, 0.0, vector3D3.Y, 0.0, 0.0, vector3D3.Z, 1.0);
        return matrix * matrix3D;
      }
    }

    internal class NonUniformOcsLineTypeScaler : WcsOcsCorrectionBase, ILineTypeScaler
    {

      private readonly Vector3D scale;
      private readonly Vector3D scaleSquared;

      public NonUniformOcsLineTypeScaler(Vector3D scale, Vector3D scaleSquared, Matrix3D transform)
        : base(transform)
      {
        this.scale = scale;
        this.scaleSquared = scaleSquared;
      }

      public double GetScaledLength(Vector2D vector)
      {
        double x = vector.X * scale.X;
        double y = vector.Y * scale.Y;
        return Math.Sqrt(x * x + y * y);
      }

      public double GetScaledLength(Vector3D vector)
      {
        double x = vector.X * scale.X;
        double y = vector.Y * scale.Y;
        double z = vector.Z * scale.Z;
        return Math.Sqrt(x * x + y * y + z * z);
      }

      // Assigning and Setting the trueLength and scaledLength
      public void GetLengths(Vector2D vector, out double trueLength, out double scaledLength)
      {
        double x = vector.X;
        double y = vector.Y;
        double num1 = x * x;
        double num2 = y * y;
        trueLength = Math.Sqrt(num1 + num2);
        scaledLength = Math.Sqrt(num1 * scaleSquared.X + num2 * scaleSquared.Y);
      }
    }
  }
}
