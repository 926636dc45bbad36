// Stand-in for UnityEngine's Rect, Bounds, Ray and BoneWeight (Unity is not available here).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Rect : IEquatable<Rect>, IFormattable
	{
		float m_XMin;
		float m_YMin;
		float m_Width;
		float m_Height;

		public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) { return new Rect(xmin, ymin, xmax - xmin, ymax - ymin); }

		public float x { get { return m_XMin; } }
		public float y { get { return m_YMin; } }
		public float width { get { return m_Width; } }
		public float height { get { return m_Height; } }
		public Vector2 position { get { return new Vector2(m_XMin, m_YMin); } }
		public Vector2 size { get { return new Vector2(m_Width, m_Height); } }
		public Vector2 center
		{
			get { return new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f); }
		}
		public Vector2 min { get { return new Vector2(xMin, yMin); } }
		public float xMin { get { return m_XMin; } }
		public float yMin { get { return m_YMin; } }
		public float xMax { get { return m_Width + m_XMin; } }
		public float yMax { get { return m_Height + m_YMin; } }

		public bool Contains(Vector3 point) { return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax; }
		public bool Overlaps(Rect other) { return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax; }

		public override bool Equals(object other) { return other is Rect && Equals((Rect)other); }
		public bool Equals(Rect other) { return x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height); }
		public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }
		public override string ToString() { return ToString(null, CultureInfo.InvariantCulture.NumberFormat); }
		public string ToString(string format, IFormatProvider formatProvider)
		{
			if (string.IsNullOrEmpty(format)) format = "F2";
			return "(x:" + x.ToString(format, formatProvider) + ", y:" + y.ToString(format, formatProvider) + ", width:" + width.ToString(format, formatProvider) + ", height:" + height.ToString(format, formatProvider) + ")";
		}
	}

	public struct Bounds : IEquatable<Bounds>, IFormattable
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

		public Vector3 center { get { return m_Center; } }
		public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
		public Vector3 extents { get { return m_Extents; } }
		public Vector3 min { get { return m_Center - m_Extents; } }
		public Vector3 max { get { return m_Center + m_Extents; } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			m_Extents = (max - min) * 0.5f;
			m_Center = min + m_Extents;
		}
		public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }
		public void Encapsulate(Bounds bounds)
		{
			Encapsulate(bounds.center - bounds.extents);
			Encapsulate(bounds.center + bounds.extents);
		}

		public bool Intersects(Bounds bounds)
		{
			Vector3 amin = min, amax = max, bmin = bounds.min, bmax = bounds.max;
			return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
		}
		public Vector3 ClosestPoint(Vector3 point)
		{
			Vector3 amin = min, amax = max;
			return new Vector3(Mathf.Clamp(point.x, amin.x, amax.x), Mathf.Clamp(point.y, amin.y, amax.y), Mathf.Clamp(point.z, amin.z, amax.z));
		}

		// Slab test; distance is where the ray enters the box (negative when the ray starts inside).
		public bool IntersectRay(Ray ray, out float distance)
		{
			Vector3 o = ray.origin, d = ray.direction, bmin = min, bmax = max;
			double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12)
				{
					if (o[i] < bmin[i] || o[i] > bmax[i]) { distance = 0f; return false; }
					continue;
				}
				double t1 = (bmin[i] - o[i]) / (double)d[i], t2 = (bmax[i] - o[i]) / (double)d[i];
				if (t1 > t2) { double t = t1; t1 = t2; t2 = t; }
				if (t1 > tmin) tmin = t1;
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) { distance = 0f; return false; }
			}
			if (tmax < 0) { distance = 0f; return false; }
			distance = (float)tmin;
			return true;
		}

		public static bool operator ==(Bounds lhs, Bounds rhs) { return lhs.center == rhs.center && lhs.extents == rhs.extents; }
		public static bool operator !=(Bounds lhs, Bounds rhs) { return !(lhs == rhs); }

		public override bool Equals(object other) { return other is Bounds && Equals((Bounds)other); }
		public bool Equals(Bounds other) { return m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents); }
		public override int GetHashCode() { return m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2); }
		public override string ToString() { return ToString(null, CultureInfo.InvariantCulture.NumberFormat); }
		public string ToString(string format, IFormatProvider formatProvider)
		{
			if (string.IsNullOrEmpty(format)) format = "F2";
			return "Center: " + m_Center.ToString(format, formatProvider) + ", Extents: " + m_Extents.ToString(format, formatProvider);
		}
	}

	public struct Ray : IFormattable
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

		public Vector3 origin { get { return m_Origin; } }
		public Vector3 direction { get { return m_Direction; } }

		public override string ToString() { return ToString(null, CultureInfo.InvariantCulture.NumberFormat); }
		public string ToString(string format, IFormatProvider formatProvider)
		{
			if (string.IsNullOrEmpty(format)) format = "F1";
			return "Origin: " + m_Origin.ToString(format, formatProvider) + ", Dir: " + m_Direction.ToString(format, formatProvider);
		}
	}

	// Unity's own layout: private m_Weight0..3 and m_BoneIndex0..3 behind properties.
	public struct BoneWeight : IEquatable<BoneWeight>
	{
		float m_Weight0;
		float m_Weight1;
		float m_Weight2;
		float m_Weight3;
		int m_BoneIndex0;
		int m_BoneIndex1;
		int m_BoneIndex2;
		int m_BoneIndex3;

		public float weight0 { get { return m_Weight0; } set { m_Weight0 = value; } }
		public float weight1 { get { return m_Weight1; } set { m_Weight1 = value; } }
		public float weight2 { get { return m_Weight2; } set { m_Weight2 = value; } }
		public float weight3 { get { return m_Weight3; } set { m_Weight3 = value; } }
		public int boneIndex0 { get { return m_BoneIndex0; } set { m_BoneIndex0 = value; } }
		public int boneIndex1 { get { return m_BoneIndex1; } set { m_BoneIndex1 = value; } }
		public int boneIndex2 { get { return m_BoneIndex2; } set { m_BoneIndex2 = value; } }
		public int boneIndex3 { get { return m_BoneIndex3; } set { m_BoneIndex3 = value; } }

		public override bool Equals(object other) { return other is BoneWeight && Equals((BoneWeight)other); }
		public bool Equals(BoneWeight other)
		{
			return m_BoneIndex0 == other.m_BoneIndex0 && m_BoneIndex1 == other.m_BoneIndex1 && m_BoneIndex2 == other.m_BoneIndex2 && m_BoneIndex3 == other.m_BoneIndex3
				&& m_Weight0 == other.m_Weight0 && m_Weight1 == other.m_Weight1 && m_Weight2 == other.m_Weight2 && m_Weight3 == other.m_Weight3;
		}
		public override int GetHashCode() { return m_BoneIndex0.GetHashCode() ^ (m_BoneIndex1.GetHashCode() << 2) ^ (m_BoneIndex2.GetHashCode() >> 2) ^ (m_BoneIndex3.GetHashCode() >> 1) ^ (m_Weight0.GetHashCode() << 5); }
	}
}
