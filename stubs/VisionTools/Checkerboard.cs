// Stand-in for the vision library (Cognex.VisionPro.Implementation): checkerboard corner finder used by CogCalibCheckerboard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cognex.VisionPro.Implementation
{
    internal static class Checkerboard
    {
        /// <summary>Finds the checkerboard corners and numbers them on the grid: each item is pixel x, y, column i, row j (i grows to the right, j downward, both from 0).</summary>
        public static List<double[]> Find(CogImage8Grey im)
        {
            int W = im.Width, H = im.Height, d = Math.Max(1, (int)Math.Round(Math.Max(W, H) / 1200.0)), w = W / d, h = H / d;
            // Saddle response -det(Hessian) on a reduced, smoothed copy.
            var small = new float[w * h];
            for (int y = 0; y < h * d; y++) for (int x = 0; x < w * d; x++) small[y / d * w + x / d] += im.Pix[y * W + x];
            var s = Pixels.Gauss(small, w, h, 1.5, 1.5);
            var r = new float[w * h];
            for (int y = 1; y < h - 1; y++)
                for (int x = 1; x < w - 1; x++)
                {
                    int i = y * w + x;
                    float xx = s[i + 1] - 2 * s[i] + s[i - 1], yy = s[i + w] - 2 * s[i] + s[i - w], xy = (s[i + w + 1] - s[i + w - 1] - s[i - w + 1] + s[i - w - 1]) / 4;
                    r[i] = Math.Max(0, xy * xy - xx * yy);
                }
            var cand = new List<(double x, double y, float v)>();
            for (int y = 3; y < h - 3; y++)
                for (int x = 3; x < w - 3; x++)
                {
                    float v = r[y * w + x];
                    bool max = v > 0;
                    for (int dy = -2; dy <= 2 && max; dy++)
                        for (int dx = -2; dx <= 2 && max; dx++)
                        {
                            float o = r[(y + dy) * w + x + dx];
                            if (o > v || (o == v && (dy < 0 || (dy == 0 && dx < 0)))) max = false;
                        }
                    if (max) cand.Add(((x + 0.5) * d - 0.5, (y + 0.5) * d - 0.5, v));
                }
            cand.Sort((a, b) => b.v.CompareTo(a.v));
            if (cand.Count == 0) return new List<double[]>();
            float thr = 0.05f * cand[Math.Min(cand.Count - 1, 10)].v;
            cand = cand.Where(c => c.v >= thr).Take(50000).ToList();

            var grid = new Lattice(cand.Select(c => new PointD(c.x, c.y)).ToList(), W, H);
            Dictionary<long, int> best = null;
            foreach (int seed in Enumerable.Range(0, Math.Min(cand.Count, 30)))
            {
                var l = grid.Grow(seed);
                if (l != null && (best == null || l.Count > best.Count)) best = l;
                if (best != null && best.Count > cand.Count / 2) break;
            }
            if (best == null) return new List<double[]>();
            grid.Fill(best);

            // Refine at full resolution: the corner is where the image gradients around it point away from it.
            // Then keep only true X corners: opposite sectors alike, neighbouring sectors unlike.
            var f = Pixels.Gauss(Pixels.ToFloat(im), W, H, 1, 1);
            double spacing = best.Where(kv => best.ContainsKey(kv.Key + (1L << 32))).Select(kv => { PointD a = grid.P[kv.Value], b = grid.P[best[kv.Key + (1L << 32)]]; return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y)); }).DefaultIfEmpty(10).Average();
            int rw = (int)Math.Max(2, Math.Min(15, Math.Round(spacing * 0.3)));
            float At(double x, double y, int o)
            {
                int x0 = (int)x, y0 = (int)y, i = y0 * W + x0;
                double fx = x - x0, fy = y - y0;
                float V(int k) => o == 0 ? f[k] : o == 1 ? (f[k + 1] - f[k - 1]) / 2 : (f[k + W] - f[k - W]) / 2;
                return (float)((V(i) * (1 - fx) + V(i + 1) * fx) * (1 - fy) + (V(i + W) * (1 - fx) + V(i + W + 1) * fx) * fy);
            }
            var res = new List<double[]>();
            foreach (var kv in best)
            {
                var p = grid.P[kv.Value];
                double x = p.X, y = p.Y;
                bool ok = true;
                for (int it = 0; it < 20 && ok; it++)
                {
                    if (x - rw < 2 || y - rw < 2 || x + rw > W - 3 || y + rw > H - 3) { ok = false; break; }
                    double A = 0, B = 0, C = 0, bx = 0, by = 0;
                    for (int dy = -rw; dy <= rw; dy++)
                        for (int dx = -rw; dx <= rw; dx++)
                        {
                            double gx = At(x + dx, y + dy, 1), gy = At(x + dx, y + dy, 2), wt = Math.Exp(-(dx * dx + dy * dy) / (0.5 * rw * rw));
                            double a = gx * gx * wt, b = gx * gy * wt, c = gy * gy * wt;
                            A += a; B += b; C += c; bx += a * dx + b * dy; by += b * dx + c * dy;
                        }
                    double det = A * C - B * B;
                    if (det <= 1e-9 * (A + C) * (A + C)) { ok = false; break; }
                    double mx = (C * bx - B * by) / det, my = (A * by - B * bx) / det;
                    x += mx; y += my;
                    if (Math.Abs(x - p.X) + Math.Abs(y - p.Y) > spacing * 0.3) ok = false;
                    if (Math.Abs(mx) + Math.Abs(my) < 0.002) break;
                }
                double sym = 0, alt = 0, rr = Math.Max(3, spacing * 0.3);
                if (!ok || x - rr < 2 || y - rr < 2 || x + rr > W - 3 || y + rr > H - 3) continue;
                var v = Enumerable.Range(0, 16).Select(k => At(x + rr * Math.Cos(k * Math.PI / 8), y + rr * Math.Sin(k * Math.PI / 8), 0)).ToArray();
                for (int k = 0; k < 16; k++) { sym += Math.Abs(v[k] - v[(k + 8) % 16]); alt += Math.Abs(v[k] - v[(k + 4) % 16]); }
                if (sym < 0.5 * alt) res.Add(new[] { x, y, (double)(int)(kv.Key >> 32), (double)(int)kv.Key });
            }
            // Orient the grid: i along +x, j along +y, starting at 0.
            if (res.Count < 4) return res;
            var hm = Matrix.Homography(res.Select(q => new[] { q[2], q[3], q[0], q[1] }).ToList());
            double ci = res.Average(q => q[2]), cj = res.Average(q => q[3]);
            Matrix.Map(hm, ci, cj, out var x0, out var y0);
            Matrix.Map(hm, ci + 1, cj, out var xi, out var yi);
            Matrix.Map(hm, ci, cj + 1, out var xj, out var yj);
            bool swap = Math.Abs(xi - x0) < Math.Abs(yi - y0);
            foreach (var q in res) if (swap) { var t = q[2]; q[2] = q[3]; q[3] = t; }
            if ((swap ? xj - x0 : xi - x0) < 0) foreach (var q in res) q[2] = -q[2];
            if ((swap ? yi - y0 : yj - y0) < 0) foreach (var q in res) q[3] = -q[3];
            double mi = res.Min(q => q[2]), mj = res.Min(q => q[3]);
            foreach (var q in res) { q[2] -= mi; q[3] -= mj; }
            return res.OrderBy(q => q[3]).ThenBy(q => q[2]).ToList();
        }

        static long Key(int i, int j) => ((long)i << 32) | (uint)j;

        /// <summary>Candidate points in a bucket grid; numbers them by walking the lattice from a seed.</summary>
        class Lattice
        {
            public readonly List<PointD> P;
            readonly List<int>[] cells;
            readonly int gw, gh;
            const int Cell = 16;

            public Lattice(List<PointD> p, int W, int H)
            {
                P = p; gw = W / Cell + 1; gh = H / Cell + 1;
                cells = new List<int>[gw * gh];
                for (int k = 0; k < p.Count; k++) (cells[CellOf(p[k].X, p[k].Y)] ?? (cells[CellOf(p[k].X, p[k].Y)] = new List<int>())).Add(k);
            }

            int CellOf(double x, double y) => Math.Max(0, Math.Min(gh - 1, (int)(y / Cell))) * gw + Math.Max(0, Math.Min(gw - 1, (int)(x / Cell)));

            /// <summary>Points within radius of (x, y), nearest first.</summary>
            IEnumerable<int> Near(double x, double y, double radius)
            {
                int r = (int)Math.Ceiling(radius / Cell), cx = (int)(x / Cell), cy = (int)(y / Cell);
                var found = new List<(int k, double d)>();
                for (int j = Math.Max(0, cy - r); j <= Math.Min(gh - 1, cy + r); j++)
                    for (int i = Math.Max(0, cx - r); i <= Math.Min(gw - 1, cx + r); i++)
                        if (cells[j * gw + i] != null)
                            foreach (int k in cells[j * gw + i])
                            {
                                double d = Math.Sqrt((P[k].X - x) * (P[k].X - x) + (P[k].Y - y) * (P[k].Y - y));
                                if (d <= radius) found.Add((k, d));
                            }
                return found.OrderBy(f => f.d).Select(f => f.k);
            }

            int Closest(double x, double y, double tol, HashSet<int> used) => Near(x, y, tol).Where(k => !used.Contains(k)).DefaultIfEmpty(-1).First();

            /// <summary>Walks the lattice from the seed; null when the seed has no cross of four neighbours.</summary>
            public Dictionary<long, int> Grow(int seed)
            {
                var p = P[seed];
                var nb = Near(p.X, p.Y, 300).Skip(1).Take(8).ToList();
                if (nb.Count < 4) return null;
                double ux = P[nb[0]].X - p.X, uy = P[nb[0]].Y - p.Y, ul = Math.Sqrt(ux * ux + uy * uy);
                if (Closest(p.X - ux, p.Y - uy, 0.25 * ul, new HashSet<int>()) < 0) return null;
                double vx = 0, vy = 0;
                bool hasV = false;
                foreach (int k in nb)
                {
                    double ax = P[k].X - p.X, ay = P[k].Y - p.Y, al = Math.Sqrt(ax * ax + ay * ay);
                    if (Math.Abs(ax * ux + ay * uy) / (al * ul) < 0.5 && al < 1.6 * ul && Closest(p.X - ax, p.Y - ay, 0.25 * al, new HashSet<int>()) >= 0) { vx = ax; vy = ay; hasV = true; break; }
                }
                if (!hasV) return null;
                var lab = new Dictionary<long, int> { [Key(0, 0)] = seed };
                var used = new HashSet<int> { seed };
                var queue = new Queue<(int i, int j, double ux, double uy, double vx, double vy)>();
                queue.Enqueue((0, 0, ux, uy, vx, vy));
                while (queue.Count > 0)
                {
                    var q = queue.Dequeue();
                    var c = P[lab[Key(q.i, q.j)]];
                    foreach (var (di, dj) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
                    {
                        if (lab.ContainsKey(Key(q.i + di, q.j + dj))) continue;
                        double sx = di * q.ux + dj * q.vx, sy = di * q.uy + dj * q.vy;
                        int k = Closest(c.X + sx, c.Y + sy, 0.3 * Math.Sqrt(sx * sx + sy * sy), used);
                        if (k < 0) continue;
                        lab[Key(q.i + di, q.j + dj)] = k;
                        used.Add(k);
                        double mx = P[k].X - c.X, my = P[k].Y - c.Y;
                        queue.Enqueue(di != 0 ? (q.i + di, q.j, mx * di, my * di, q.vx, q.vy) : (q.i, q.j + dj, q.ux, q.uy, mx * dj, my * dj));
                    }
                }
                return lab;
            }

            /// <summary>Adds the points that lie where a grid homography of the numbered points predicts a corner.</summary>
            public void Fill(Dictionary<long, int> lab)
            {
                var used = new HashSet<int>(lab.Values);
                for (int pass = 0; pass < 3 && lab.Count >= 8; pass++)
                {
                    var hm = Matrix.Homography(lab.Select(kv => new[] { (double)(int)(kv.Key >> 32), (double)(int)kv.Key, P[kv.Value].X, P[kv.Value].Y }).ToList());
                    int i0 = lab.Keys.Min(k => (int)(k >> 32)) - 1, i1 = lab.Keys.Max(k => (int)(k >> 32)) + 1, j0 = lab.Keys.Min(k => (int)k) - 1, j1 = lab.Keys.Max(k => (int)k) + 1, added = 0;
                    for (int j = j0; j <= j1; j++)
                        for (int i = i0; i <= i1; i++)
                        {
                            if (lab.ContainsKey(Key(i, j))) continue;
                            Matrix.Map(hm, i, j, out var x, out var y);
                            Matrix.Map(hm, i + 1, j, out var x1, out var y1);
                            Matrix.Map(hm, i, j + 1, out var x2, out var y2);
                            double step = Math.Min(Math.Sqrt((x1 - x) * (x1 - x) + (y1 - y) * (y1 - y)), Math.Sqrt((x2 - x) * (x2 - x) + (y2 - y) * (y2 - y)));
                            if (double.IsNaN(step) || step < 2) continue;
                            int k = Closest(x, y, 0.25 * step, used);
                            if (k < 0) continue;
                            lab[Key(i, j)] = k; used.Add(k); added++;
                        }
                    if (added == 0) break;
                }
            }
        }
    }
}
