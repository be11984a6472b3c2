/*
 * Stateless helpers behind the overlay: case-insensitive name filtering, name cleanup, a marker
 * cap, and mapping a camera screen point to GUI coordinates, where points off-screen or behind the
 * camera are pinned to a box inset by the margin from the edges.
 */
using System;

namespace RenteVik.AllObjectMarkers
{
    internal static class MarkerMath
    {
        internal static bool Matches(string name, string filter)
        {
            if (string.IsNullOrWhiteSpace(filter)) return true;
            // Only trimmed, non-empty terms count, so a filter made only of commas leaves no terms
            // and matches nothing.
            var parts = filter.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            foreach (var part in parts)
                if (name.Contains(part, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        internal static string CleanName(string? name)
        {
            var value = (name ?? "Object").Replace("(Clone)", "").Trim();
            // "Barrel(Clone)" becomes "Barrel"; a name that ends up empty falls back to "Object".
            return value.Length == 0 ? "Object" : value;
        }

        internal static int VisibleCount(int count, int maximum)
            => maximum > 0 ? Math.Min(count, maximum) : count;

        internal static (float X, float Y, bool OffScreen) Project(
            float x,
            float y,
            float depth,
            float width,
            float height,
            float margin)
        {
            var halfWidth = Math.Max(1f, width / 2f - margin);
            var halfHeight = Math.Max(1f, height / 2f - margin);
            var deltaX = x - width / 2f;
            var deltaY = height / 2f - y;

            var insideScreen = depth > 0f &&
                               Math.Abs(deltaX) <= halfWidth &&
                               Math.Abs(deltaY) <= halfHeight;
            if (insideScreen)
                return (x, height - y, false);

            if (depth <= 0f)
            {
                deltaX = -deltaX;
                deltaY = -deltaY;
            }

            if (Math.Abs(deltaX) + Math.Abs(deltaY) < 0.001f)
                deltaY = halfHeight;

            // At 1920x1080 with margin 38 the box half-sizes are 922 and 502; a point at x 2500, y
            // 540 gets scale 1.71 and lands at X 1882, Y 540.
            var scale = Math.Max(
                Math.Abs(deltaX) / halfWidth,
                Math.Abs(deltaY) / halfHeight);
            return (width / 2f + deltaX / scale,
                    height / 2f + deltaY / scale,
                    true);
        }
    }
}
