// Stand-in for the Unity engine: colours, vectors and the maths that src/ calls.
namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z = 0) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white => new Color(1, 1, 1, 1);

		public static Color operator *(Color c, float f) {
			return new Color(c.r * f, c.g * f, c.b * f, c.a * f);
		}

		public static Color Lerp(Color from, Color to, float t) {
			t = Math.Clamp(t, 0, 1);
			return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
		}

		// Hue, saturation and value each in 0..1.
		public static void RGBToHSV(Color c, out float h, out float s, out float v) {
			float max = Math.Max(c.r, Math.Max(c.g, c.b)), delta = max - Math.Min(c.r, Math.Min(c.g, c.b));
			v = max;
			s = max > 0 ? delta / max : 0;
			if (delta == 0) {
				h = 0;
			} else if (max == c.r) {
				h = (c.g - c.b) / delta;
			} else if (max == c.g) {
				h = 2 + (c.b - c.r) / delta;
			} else {
				h = 4 + (c.r - c.g) / delta;
			}
			h /= 6;
			if (h < 0) {
				h += 1;
			}
		}

		public static Color HSVToRGB(float h, float s, float v) {
			return new Color(Channel(5, h, s, v), Channel(3, h, s, v), Channel(1, h, s, v), 1);
		}

		static float Channel(float n, float h, float s, float v) {
			float k = (n + h * 6) % 6;
			return v - v * s * Math.Max(0, Math.Min(k, Math.Min(4 - k, 1)));
		}
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;

		public static float Abs(float f) {
			return Math.Abs(f);
		}

		public static float Sin(float f) {
			return (float)Math.Sin(f);
		}

		public static float Pow(float f, float p) {
			return (float)Math.Pow(f, p);
		}
	}

	public static class Random {
		static System.Random random = new System.Random();

		// The upper bound is excluded.
		public static int Range(int min, int max) {
			return random.Next(min, max);
		}
	}
}
