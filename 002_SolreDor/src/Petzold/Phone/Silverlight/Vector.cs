using System;
using System.Windows;

namespace Petzold.Phone.Silverlight {
	/// <summary>
	/// A two-dimensional displacement or velocity, built from the Point values the phone reports.
	/// </summary>
	public struct Vector {
		public Vector(Point point) : this() {
			X = point.X;
			Y = point.Y;
		}

		public double X { set; get; }
		public double Y { set; get; }

		public double Length {
			get { return Math.Sqrt(X * X + Y * Y); }
		}

		/// <summary>
		/// Scales the vector to a length of 1. A zero vector has no direction and stays zero.
		/// </summary>
		public void Normalize() {
			double length = Length;
			if (length != 0) {
				X /= length;
				Y /= length;
			}
		}

		public static Vector operator *(double scalar, Vector vector) {
			return new Vector { X = scalar * vector.X, Y = scalar * vector.Y };
		}

		public static Vector operator +(Vector v1, Vector v2) {
			return new Vector { X = v1.X + v2.X, Y = v1.Y + v2.Y };
		}
	}
}
