/*
 * Fills a solid one-colour disc into a row-major pixel buffer, clipping each row's span to the
 * texture; the Texture2D overload copies pixels out, fills them, writes them back.
 */
using Math;
using UnityEngine;

namespace Util {

    public static class Texture2DUtil {
        public static void DrawCircle(
            Color32[] pixels, Vector2 center, float radius, Color32 color,
            int texWidth, int texHeight
        ) {
            float sqrRadius = MathUtil.Square(radius);

            int min_y = Mathf.FloorToInt(Mathf.Max(0f, center.y - radius));
            int max_y =
                Mathf.CeilToInt(Mathf.Min(center.y + radius, texHeight - 1));
            int cy = (int)center.y;

            int max_x = texWidth - 1;

            for (int y = min_y; y <= max_y; y++) {
                // Vertical offset from the truncated centre row; for radius 5 and p 3, dx is 4.
                int p = cy - y;
                // x*x + p*p = r*r
                // x*x = r*r - p*p
                // x = sqrt(r*r - p*p)
                float dx = Mathf.Sqrt(Mathf.Max(0f, sqrRadius - p * p));

                // Index of this row's first pixel in the row-major buffer.
                int row_i = texWidth * y;

                // Clamping to 0 and width minus one stops the span wrapping into adjacent rows.
                int min_i = row_i + Mathf.FloorToInt(Mathf.Max(0f, center.x - dx));
                int max_i = row_i + Mathf.CeilToInt(Mathf.Min(center.x + dx, max_x));

                for (int i = min_i; i <= max_i; i++)
                    pixels[i] = color;
            }
        }

        public static void DrawCircle(
            this Texture2D texture, Vector2 center, float radius, Color32 color
        ) {
            Color32[] pixels = texture.GetPixels32();
            DrawCircle(
                pixels, center, radius, color, texture.width, texture.height
            );
            // Edits to the copied array reach the texture only through this write-back.
            texture.SetPixels32(pixels);
        }

    }

}
