/*
 * Runs a timed graphics and CPU stress run in its own window and reduces what it measured to a
 * scored SessionReport. RunBenchmark builds a WinForms window and starts a render thread from its
 * Shown event. That thread draws a raymarched scene through raw WGL/OpenGL calls, or a
 * fixed-function fallback, and records frame times. A sampler thread records system readings every
 * half second, and a pool of CPU threads adds load in the last two stages. After the message loop
 * ends, the threads are stopped and joined, a memory-copy bandwidth test runs, and BuildReport
 * turns frame times and samples into statistics, a penalty-based score, a baseline comparison and
 * a log line.
 */
using System;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Strings = Resources2.Strings;

namespace App.Data
{
    /// <summary>
    /// Apart from the _isRunning flag, all per-run state lives in locals of RunBenchmark. Its
    /// anonymous thread delegates capture and share those locals, so the UI thread, the render
    /// thread, the sampler and the load threads all work on the same lists and counters.
    /// </summary>
    public static class Benchmark
    {
        /// <summary>
        /// Mirrors the Win32 PIXELFORMATDESCRIPTOR layout field for field. Sequential layout keeps
        /// the declared order in native memory, and Size is filled from Marshal.SizeOf before the
        /// struct is passed by ref to ChoosePixelFormat and SetPixelFormat.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct PixelFormatDescriptor
        {
            public ushort Size;
            public ushort Version;
            public uint Flags;
            public byte PixelType;
            public byte ColorBits;
            public byte RedBits, RedShift, GreenBits, GreenShift, BlueBits, BlueShift, AlphaBits, AlphaShift;
            public byte AccumBits, AccumRedBits, AccumGreenBits, AccumBlueBits, AccumAlphaBits;
            public byte DepthBits, StencilBits, AuxBuffers, LayerType, Reserved;
            public uint VisibleMask, TransparentMask, DamageMask;
        }

        /// <summary>
        /// Shared by reference between the render thread, the main thread, the sampler and every
        /// CPU load thread. The fields are volatile so each polling loop sees a write from another
        /// thread without a lock. LoadCpu switches busy work on and off; Done ends all loops for
        /// good.
        /// </summary>
        private class StopSignal
        {
            /// <summary>
            /// Written only by the render loop, which sets it true for stages 4 and 5 and false
            /// before them.
            /// </summary>
            public volatile bool LoadCpu;
            /// <summary>
            /// Set by the render thread's finally block and again by RunBenchmark after
            /// Application.Run returns, so the worker loops end even if the render thread never got
            /// as far as its loop.
            /// </summary>
            public volatile bool Done;
        }

        /// <summary>
        /// Win32 pixel-format flag and type values, OR'd together when the render thread fills the
        /// descriptor.
        /// </summary>
        private const uint PFD_DRAW_TO_WINDOW = 0x00000004;
        private const uint PFD_SUPPORT_OPENGL = 0x00000020;
        private const uint PFD_DOUBLEBUFFER = 0x00000001;
        private const byte PFD_TYPE_RGBA = 0;
        private const byte PFD_MAIN_PLANE = 0;

        /// <summary>
        /// Direct imports cover the window DC, pixel format, context and the fixed-function GL
        /// calls. opengl32.dll only exports the legacy entry points, so the shader API further down
        /// is resolved at runtime through wglGetProcAddress.
        /// </summary>
        [DllImport("user32.dll")] private static extern IntPtr GetDC(IntPtr hWnd);
        [DllImport("user32.dll")] private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
        [DllImport("gdi32.dll")] private static extern int ChoosePixelFormat(IntPtr hdc, ref PixelFormatDescriptor pfd);
        [DllImport("gdi32.dll")] private static extern bool SetPixelFormat(IntPtr hdc, int iPixelFormat, ref PixelFormatDescriptor pfd);
        [DllImport("gdi32.dll")] private static extern bool SwapBuffers(IntPtr hdc);
        [DllImport("opengl32.dll")] private static extern IntPtr wglCreateContext(IntPtr hdc);
        [DllImport("opengl32.dll")] private static extern bool wglMakeCurrent(IntPtr hdc, IntPtr hglrc);
        [DllImport("opengl32.dll")] private static extern bool wglDeleteContext(IntPtr hglrc);
        /// <summary>
        /// Needs a current GL context on the calling thread to return useful addresses. Every call
        /// through GetGLProc happens after wglMakeCurrent succeeds on the render thread.
        /// </summary>
        [DllImport("opengl32.dll", CharSet = CharSet.Ansi)] private static extern IntPtr wglGetProcAddress(string name);
        [DllImport("opengl32.dll")] private static extern void glViewport(int x, int y, int width, int height);
        [DllImport("opengl32.dll")] private static extern void glClearColor(float r, float g, float b, float a);
        [DllImport("opengl32.dll")] private static extern void glClear(uint mask);
        [DllImport("opengl32.dll")] private static extern void glEnable(uint cap);
        [DllImport("opengl32.dll")] private static extern void glDisable(uint cap);
        [DllImport("opengl32.dll")] private static extern void glMatrixMode(uint mode);
        [DllImport("opengl32.dll")] private static extern void glLoadIdentity();
        [DllImport("opengl32.dll")] private static extern void glBegin(uint mode);
        [DllImport("opengl32.dll")] private static extern void glEnd();
        [DllImport("opengl32.dll")] private static extern void glVertex2f(float x, float y);
        [DllImport("opengl32.dll")] private static extern void glVertex3f(float x, float y, float z);
        [DllImport("opengl32.dll")] private static extern void glColor3f(float r, float g, float b);
        [DllImport("opengl32.dll")] private static extern void glFinish();
        [DllImport("opengl32.dll")] private static extern IntPtr glGetString(uint name);
        [DllImport("opengl32.dll")] private static extern void glFrustum(double left, double right, double bottom, double top, double zNear, double zFar);
        [DllImport("opengl32.dll")] private static extern void glTranslatef(float x, float y, float z);
        [DllImport("opengl32.dll")] private static extern void glRotatef(float angle, float x, float y, float z);
        /// <summary>
        /// Reads into a managed byte array that the caller sizes as width * height * 3 for GL_BGR
        /// with unsigned bytes.
        /// </summary>
        [DllImport("opengl32.dll")] private static extern void glReadPixels(int x, int y, int width, int height, uint format, uint type, byte[] pixels);

        /// <summary>
        /// Delegate signatures for entry points fetched at runtime. StdCall matches the Windows GL
        /// calling convention, so Marshal.GetDelegateForFunctionPointer can bind them.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate uint GlCreateShader(uint type);
        /// <summary>
        /// The string array is marshalled as an array of ANSI char pointers. Passing null for
        /// lengths tells GL that each source string ends at its null terminator.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void GlShaderSource(uint shader, int count, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] string[] srcs, int[] lengths);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void GlCompileShader(uint shader);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void GlGetShaderiv(uint shader, uint pname, out int param);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate uint GlCreateProgram();
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void GlAttachShader(uint prog, uint shader);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void GlLinkProgram(uint prog);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void GlGetProgramiv(uint prog, uint pname, out int param);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void GlUseProgram(uint prog);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int GlGetUniformLocation(uint prog, [MarshalAs(UnmanagedType.LPStr)] string name);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void GlUniform1f(int loc, float v0);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void GlUniform2f(int loc, float v0, float v1);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void GlDeleteShader(uint shader);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void GlDeleteProgram(uint prog);
        /// <summary>
        /// Called with 0 to turn off vertical sync, so the frame rate is not held to the display
        /// refresh.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate bool WglSwapIntervalEXT(int interval);

        /// <summary>
        /// Standard GL enum values passed to the imported functions and the runtime-bound
        /// delegates.
        /// </summary>
        private const uint GL_COLOR_BUFFER_BIT = 0x4000;
        private const uint GL_DEPTH_BUFFER_BIT = 0x0100;
        private const uint GL_DEPTH_TEST = 0x0B71;
        private const uint GL_PROJECTION = 0x1701;
        private const uint GL_MODELVIEW = 0x1700;
        private const uint GL_LINES = 0x0001;
        private const uint GL_TRIANGLES = 0x0004;
        private const uint GL_VERTEX_SHADER = 0x8B31;
        private const uint GL_FRAGMENT_SHADER = 0x8B30;
        private const uint GL_COMPILE_STATUS = 0x8B81;
        private const uint GL_LINK_STATUS = 0x8B82;
        private const uint GL_RENDERER = 0x1F01;
        private const uint GL_QUADS = 0x0007;
        private const uint GL_BGR = 0x80E0;
        private const uint GL_UNSIGNED_BYTE = 0x1401;

        /// <summary>
        /// Passes each vertex through unchanged. The quad drawn from (-1,-1) to (1,1) therefore
        /// already lies in clip space and covers the whole viewport, and every pixel runs the
        /// fragment shader.
        /// </summary>
        private static readonly string VertShaderSrc =
            "#version 120\n" +
            "void main() {\n" +
            "    gl_Position = gl_Vertex;\n" +
            "}\n";

        /// <summary>
        /// Per-pixel sphere-traced scene. mapScene returns vec2(distance, material), and main
        /// marches a camera ray through it, shades a hit, then marches one reflection ray. The
        /// uniforms u_res, u_time, u_phase and u_ultra are set every frame. u_ultra raises the
        /// primary step cap from 72 to 92 and the reflection cap from 28 to 40. The loops keep
        /// fixed upper bounds of 92 and 40 and break at the uniform-driven limit, so both modes
        /// compile to the same loop shape. Each hit also costs calcNormal (4 scene evaluations),
        /// calcAO (4) and softShadow (up to 20).
        /// </summary>
        private static readonly string FragShaderSrc =
            "#version 120\n" +
            "uniform vec2 u_res;\n" +
            "uniform float u_time;\n" +
            "uniform float u_phase;\n" +
            "uniform float u_ultra;\n\n" +
            "mat2 rot(float a) {\n" +
            "    float s = sin(a), c = cos(a);\n" +
            "    return mat2(c, -s, s, c);\n" +
            "}\n\n" +
            "float sdOctahedron(vec3 p, float s) {\n" +
            "    p = abs(p);\n" +
            "    return (p.x + p.y + p.z - s) * 0.57735027;\n" +
            "}\n\n" +
            "float sdTorus(vec3 p, vec2 t) {\n" +
            "    vec2 q = vec2(length(p.xz) - t.x, p.y);\n" +
            "    return length(q) - t.y;\n" +
            "}\n\n" +
            "float sdBox(vec3 p, vec3 b) {\n" +
            "    vec3 q = abs(p) - b;\n" +
            "    return length(max(q, 0.0)) + min(max(q.x, max(q.y, q.z)), 0.0);\n" +
            "}\n\n" +
            "// Returns vec2(distance, materialId): 1=floor, 2=obsidian core, 3=chrome rings, 4=emissive orbs\n" +
            "vec2 mapScene(vec3 p) {\n" +
            "    float floorD = p.y + 1.55;\n" +
            "    vec2 res = vec2(floorD, 1.0);\n\n" +
            "    // Central twisting crystalline monolith\n" +
            "    vec3 mp = p - vec3(0.0, 0.25 + 0.14 * sin(u_time * 1.4), 0.0);\n" +
            "    mp.xz = rot(u_time * 0.55 + mp.y * (0.45 + 0.25 * u_phase)) * mp.xz;\n" +
            "    mp.xy = rot(sin(u_time * 0.4) * 0.25) * mp.xy;\n" +
            "    float core = max(sdOctahedron(mp, 1.32), -sdBox(mp, vec3(0.42, 0.42, 1.5)));\n" +
            "    core = min(core, sdBox(mp, vec3(0.48, 0.48, 0.48)) - 0.06);\n" +
            "    if (core < res.x) res = vec2(core, 2.0);\n\n" +
            "    // Outer orbital chrome rings\n" +
            "    vec3 r1 = p - vec3(0.0, 0.25, 0.0);\n" +
            "    r1.xy = rot(u_time * 0.7) * r1.xy;\n" +
            "    r1.yz = rot(0.95) * r1.yz;\n" +
            "    float ring1 = sdTorus(r1, vec2(1.88, 0.065));\n" +
            "    if (ring1 < res.x) res = vec2(ring1, 3.0);\n\n" +
            "    vec3 r2 = p - vec3(0.0, 0.25, 0.0);\n" +
            "    r2.xz = rot(-u_time * 0.9) * r2.xz;\n" +
            "    r2.xy = rot(1.25) * r2.xy;\n" +
            "    float ring2 = sdTorus(r2, vec2(2.35, 0.045));\n" +
            "    if (ring2 < res.x) res = vec2(ring2, 3.0);\n\n" +
            "    // Orbiting energy spheres + pillars (extra geometric complexity in Phase 2/3)\n" +
            "    float orbs = 1e5;\n" +
            "    for (int i = 0; i < 6; i++) {\n" +
            "        float fi = float(i);\n" +
            "        float ang = u_time * (0.65 + 0.1 * fi) + fi * 1.0472;\n" +
            "        float rad = 2.65 + 0.35 * sin(u_time + fi);\n" +
            "        vec3 op = p - vec3(cos(ang) * rad, -0.35 + 0.55 * sin(u_time * 1.3 + fi * 1.7), sin(ang) * rad);\n" +
            "        orbs = min(orbs, length(op) - 0.17);\n" +
            "    }\n" +
            "    if (orbs < res.x) res = vec2(orbs, 4.0);\n\n" +
            "    // Distant architectural obsidian columns\n" +
            "    vec3 cp = p;\n" +
            "    cp.xz = mod(cp.xz + 4.5, 9.0) - 4.5;\n" +
            "    float colDist = sdBox(cp - vec3(0.0, 0.6, 0.0), vec3(0.35, 2.6, 0.35));\n" +
            "    // Clear inner arena around monolith\n" +
            "    float arenaClear = 3.8 - length(p.xz);\n" +
            "    colDist = max(colDist, arenaClear);\n" +
            "    if (colDist < res.x) res = vec2(colDist, 2.0);\n\n" +
            "    return res;\n" +
            "}\n\n" +
            "vec3 calcNormal(vec3 p) {\n" +
            "    vec2 e = vec2(0.0022, -0.0022);\n" +
            "    return normalize(\n" +
            "        e.xyy * mapScene(p + e.xyy).x +\n" +
            "        e.yyx * mapScene(p + e.yyx).x +\n" +
            "        e.yxy * mapScene(p + e.yxy).x +\n" +
            "        e.xxx * mapScene(p + e.xxx).x\n" +
            "    );\n" +
            "}\n\n" +
            "float softShadow(vec3 ro, vec3 rd, float maxT) {\n" +
            "    float res = 1.0;\n" +
            "    float t = 0.06;\n" +
            "    for (int i = 0; i < 20; i++) {\n" +
            "        float h = mapScene(ro + rd * t).x;\n" +
            "        res = min(res, 10.0 * h / t);\n" +
            "        t += clamp(h, 0.04, 0.35);\n" +
            "        if (res < 0.005 || t > maxT) break;\n" +
            "    }\n" +
            "    return clamp(res, 0.12, 1.0);\n" +
            "}\n\n" +
            "float calcAO(vec3 pos, vec3 nor) {\n" +
            "    float occ = 0.0;\n" +
            "    float sca = 1.0;\n" +
            "    for (int i = 0; i < 4; i++) {\n" +
            "        float h = 0.05 + 0.14 * float(i);\n" +
            "        float d = mapScene(pos + h * nor).x;\n" +
            "        occ += (h - d) * sca;\n" +
            "        sca *= 0.72;\n" +
            "    }\n" +
            "    return clamp(1.0 - 2.2 * occ, 0.15, 1.0);\n" +
            "}\n\n" +
            "vec3 shadeHit(vec3 p, vec3 n, vec3 rd, float mat, vec3 ldir1, vec3 ldir2) {\n" +
            "    float ao = calcAO(p, n);\n" +
            "    float diff1 = max(dot(n, ldir1), 0.0);\n" +
            "    float diff2 = max(dot(n, ldir2), 0.0);\n" +
            "    float sh = softShadow(p + n * 0.015, ldir1, 9.0);\n" +
            "    vec3 h1 = normalize(ldir1 - rd);\n" +
            "    vec3 h2 = normalize(ldir2 - rd);\n" +
            "    float spec1 = pow(max(dot(n, h1), 0.0), 48.0);\n" +
            "    float spec2 = pow(max(dot(n, h2), 0.0), 32.0);\n" +
            "    float fres = pow(1.0 - max(dot(n, -rd), 0.0), 4.0);\n\n" +
            "    vec3 baseCol = vec3(0.06, 0.065, 0.08);\n" +
            "    if (mat < 1.5) {\n" +
            "        // Obsidian reflective floor with Zenith grid lines\n" +
            "        vec2 g = abs(fract(p.xz * 0.65 - 0.5) - 0.5) / 0.025;\n" +
            "        float line = 1.0 - clamp(min(g.x, g.y), 0.0, 1.0);\n" +
            "        float pulse = exp(-abs(length(p.xz) - mod(u_time * 3.2, 12.0)) * 0.9);\n" +
            "        baseCol = vec3(0.035, 0.038, 0.048) + vec3(0.28, 0.30, 0.36) * line * 0.35 + vec3(0.95, 0.22, 0.26) * line * pulse * 0.65;\n" +
            "    } else if (mat < 2.5) {\n" +
            "        baseCol = vec3(0.09, 0.095, 0.115);\n" +
            "    } else if (mat < 3.5) {\n" +
            "        baseCol = vec3(0.62, 0.65, 0.72);\n" +
            "    } else {\n" +
            "        // Glowing Zenith emissive orbs\n" +
            "        return vec3(1.15, 0.96, 0.98) + vec3(0.9, 0.15, 0.2) * (0.4 + 0.4 * sin(u_time * 3.0));\n" +
            "    }\n\n" +
            "    vec3 col = baseCol * (0.16 * ao + diff1 * sh * vec3(1.0, 0.98, 0.96) * 0.85 + diff2 * vec3(0.9, 0.25, 0.30) * 0.45);\n" +
            "    col += spec1 * sh * vec3(1.0) * (mat > 2.5 ? 1.4 : 0.65);\n" +
            "    col += spec2 * vec3(1.0, 0.32, 0.36) * 0.45;\n" +
            "    col += fres * vec3(0.55, 0.60, 0.72) * (mat > 2.5 ? 0.55 : 0.25);\n" +
            "    return col;\n" +
            "}\n\n" +
            "void main() {\n" +
            "    vec2 uv = (gl_FragCoord.xy - 0.5 * u_res) / u_res.y;\n\n" +
            "    // Cinematic camera sweeping across Phases 1 -> 3\n" +
            "    float camAng = u_time * 0.34;\n" +
            "    float camDist = 5.4 - 0.85 * sin(u_time * 0.28);\n" +
            "    float camH = 1.05 + 0.75 * sin(u_time * 0.22);\n" +
            "    vec3 ro = vec3(cos(camAng) * camDist, camH, sin(camAng) * camDist);\n" +
            "    vec3 ta = vec3(0.0, 0.18, 0.0);\n" +
            "    vec3 ww = normalize(ta - ro);\n" +
            "    vec3 uu = normalize(cross(ww, vec3(0.0, 1.0, 0.0)));\n" +
            "    vec3 vv = cross(uu, ww);\n" +
            "    vec3 rd = normalize(uv.x * uu + uv.y * vv + 1.48 * ww);\n\n" +
            "    vec3 ldir1 = normalize(vec3(0.65, 0.85, 0.45));\n" +
            "    vec3 ldir2 = normalize(vec3(-0.75, 0.35, -0.55));\n\n" +
            "    // Primary raymarch (consistent workload across entire run so 1% Low reflects true frame pacing!)\n" +
            "    int maxSteps = (u_ultra > 0.5) ? 92 : 72;\n" +
            "    float t = 0.0;\n" +
            "    float mat = -1.0;\n" +
            "    float glow = 0.0;\n\n" +
            "    for (int i = 0; i < 92; i++) {\n" +
            "        if (i >= maxSteps) break;\n" +
            "        vec3 p = ro + rd * t;\n" +
            "        vec2 h = mapScene(p);\n" +
            "        glow += exp(-h.x * 5.2) * 0.015;\n" +
            "        if (h.x < 0.0018) { mat = h.y; break; }\n" +
            "        t += h.x * 0.85;\n" +
            "        if (t > 28.0) break;\n" +
            "    }\n\n" +
            "    vec3 bg = mix(vec3(0.02, 0.022, 0.03), vec3(0.07, 0.075, 0.095), clamp(rd.y * 0.65 + 0.45, 0.0, 1.0));\n" +
            "    vec3 col = bg;\n\n" +
            "    if (mat > 0.0) {\n" +
            "        vec3 p = ro + rd * t;\n" +
            "        vec3 n = calcNormal(p);\n" +
            "        col = shadeHit(p, n, rd, mat, ldir1, ldir2);\n\n" +
            "        // Secondary true reflection ray bounce (always ON for consistent GPU load & accurate 1% lows!)\n" +
            "        if (mat < 3.5) {\n" +
            "            vec3 rro = p + n * 0.01;\n" +
            "            vec3 rrd = reflect(rd, n);\n" +
            "            float rt = 0.02;\n" +
            "            float rmat = -1.0;\n" +
            "            int reflSteps = (u_ultra > 0.5) ? 40 : 28;\n" +
            "            for (int j = 0; j < 40; j++) {\n" +
            "                if (j >= reflSteps) break;\n" +
            "                vec2 rh = mapScene(rro + rrd * rt);\n" +
            "                if (rh.x < 0.003) { rmat = rh.y; break; }\n" +
            "                rt += rh.x * 0.9;\n" +
            "                if (rt > 16.0) break;\n" +
            "            }\n" +
            "            float reflAmt = (mat > 2.5) ? 0.52 : (mat < 1.5 ? 0.38 : 0.24);\n" +
            "            if (rmat > 0.0) {\n" +
            "                vec3 rp = rro + rrd * rt;\n" +
            "                vec3 rn = calcNormal(rp);\n" +
            "                vec3 rcol = shadeHit(rp, rn, rrd, rmat, ldir1, ldir2);\n" +
            "                col = mix(col, rcol, reflAmt);\n" +
            "            } else {\n" +
            "                col = mix(col, bg, reflAmt * 0.45);\n" +
            "            }\n" +
            "        }\n\n" +
            "        // Atmospheric distance fog\n" +
            "        float fog = 1.0 - exp(-0.0028 * t * t);\n" +
            "        col = mix(col, bg, clamp(fog, 0.0, 1.0));\n" +
            "    }\n\n" +
            "    // Volumetric Zenith core aura + subtle vignette + tone mapping\n" +
            "    col += vec3(0.95, 0.96, 1.0) * glow * 0.55 + vec3(0.95, 0.16, 0.22) * glow * 0.18 * (0.4 + 0.6 * u_phase * 0.5);\n" +
            "    col = col / (1.0 + col);\n" +
            "    col = pow(clamp(col, 0.0, 1.0), vec3(0.86));\n" +
            "    float vig = 1.0 - 0.35 * dot(uv, uv);\n" +
            "    col *= clamp(vig, 0.55, 1.0);\n\n" +
            "    gl_FragColor = vec4(col, 1.0);\n" +
            "}\n";

        /// <summary>
        /// Set before the benchmark thread starts and cleared in its finally block. Only
        /// StartBenchmarkThread consults it; StartBenchmark runs without checking it.
        /// </summary>
        private static volatile bool _isRunning = false;
        public static bool IsRunning { get { return _isRunning; } }

        /// <summary>
        /// Returns null when the driver reports no address. An address of 0 or any value up to 3,
        /// including -1, is treated as missing, because some implementations return these small
        /// values instead of zero for unsupported names. Otherwise it binds the pointer to delegate
        /// type T.
        /// </summary>
        private static T GetGLProc<T>(string name) where T : class
        {
            IntPtr proc = wglGetProcAddress(name);
            if (proc == IntPtr.Zero || proc.ToInt64() <= 3L) return null;
            return Marshal.GetDelegateForFunctionPointer(proc, typeof(T)) as T;
        }

        /// <summary>
        /// Runs the benchmark on a new background STA thread and returns at once; a second call
        /// while a run is active does nothing. completedHandler is invoked on that benchmark
        /// thread, not the UI thread. It receives null if RunBenchmark threw or the user aborted
        /// early.
        /// </summary>
        public static void StartBenchmarkThread(int durationSeconds, bool ultraMode, SystemProfile profile, BoostController boost, Action<SessionReport> completedHandler)
        {
            if (_isRunning) return;
            _isRunning = true;
            // Clamps the run to 10..900 seconds: 5 becomes 10 and 1200 becomes 900.
            durationSeconds = Math.Max(10, Math.Min(900, durationSeconds));
            Thread t = new Thread(delegate()
            {
                SessionReport result = null;
                try { result = RunBenchmark(durationSeconds, ultraMode, profile, boost, null); }
                catch (Exception ex) { Logger.Write(Strings.BenchCrashApp() + ex.Message); }
                finally
                {
                    // The flag is cleared before the handler runs, so the handler may start a new
                    // run. The GPU overclock sync is switched off whether the run succeeded,
                    // aborted or threw.
                    _isRunning = false;
                    if (boost != null) boost.SyncGpuOc(false);
                    if (completedHandler != null) completedHandler(result);
                }
            });
            // WinForms needs an STA thread to host the form and its message loop run by
            // Application.Run.
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Runs synchronously on the caller's thread and blocks inside Application.Run until the
        /// window closes. It uses standard mode with no boost controller, and the duration is not
        /// clamped. A negative durationSeconds would give the frame-time list a negative capacity.
        /// A non-empty screenshotPath makes the render loop save one PNG shortly after start.
        /// </summary>
        public static SessionReport StartBenchmark(int durationSeconds, string screenshotPath)
        {
            return RunBenchmark(durationSeconds, false, null, null, screenshotPath);
        }

        private static SessionReport RunBenchmark(int durationSeconds, bool ultraMode, SystemProfile profile, BoostController boost, string screenshotPath = null)
        {
            // Enables the controller's GPU overclock for the run; StartBenchmarkThread's finally
            // turns it back off.
            if (boost != null) boost.SyncGpuOc(true);
            int windowWidth = ultraMode ? 1600 : 1280;
            int windowHeight = ultraMode ? 940 : 760;
            // Falls back to a 1920x1080 area when there is no primary screen.
            Rectangle workArea = Screen.PrimaryScreen != null ? Screen.PrimaryScreen.WorkingArea : new Rectangle(0, 0, 1920, 1080);
            // Shrinks the window to fit the work area minus a 60 px margin, but not below 960x600.
            // For example, ultra mode on a 1366x728 work area gives min(1600, max(960, 1306)) =
            // 1306 wide and min(940, max(600, 668)) = 668 high.
            windowWidth = Math.Min(windowWidth, Math.Max(960, workArea.Width - 60));
            windowHeight = Math.Min(windowHeight, Math.Max(600, workArea.Height - 60));

            // Set on the UI thread, by the Escape handler and the FormClosed event, and polled by
            // the render loop and its callbacks.
            bool abortRequested = false;
            bool formClosed = false;

            Form form = new Form();
            form.Text = Strings.BenchWinTitle();
            form.FormBorderStyle = FormBorderStyle.FixedSingle;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.ClientSize = new Size(windowWidth, windowHeight);
            form.BackColor = Color.FromArgb(9, 9, 12);
            form.KeyPreview = true;
            form.TopMost = true;

            // The 54 px overlay height is also subtracted from windowHeight for the render
            // thread's initial height estimate, before the real panel size is read.
            Panel overlay = new Panel();
            overlay.Dock = DockStyle.Top;
            overlay.Height = 54;
            overlay.BackColor = Color.FromArgb(13, 14, 19);
            Label titleLabel = new Label();
            titleLabel.Text = Strings.BenchUltraTitle(); titleLabel.ForeColor = Color.White;
            titleLabel.Font = new Font(Strings.FontSegoeUi(), 10f, FontStyle.Bold);
            titleLabel.AutoSize = true; titleLabel.Location = new Point(16, 10);
            overlay.Controls.Add(titleLabel);
            Label subtitleLabel = new Label();
            subtitleLabel.Text = Strings.BenchUltraSub();
            subtitleLabel.ForeColor = Color.FromArgb(180, 184, 198);
            subtitleLabel.Font = new Font(Strings.FontLucidaConsole(), 9.5f, FontStyle.Bold);
            subtitleLabel.AutoSize = true; subtitleLabel.Location = new Point(16, 30);
            overlay.Controls.Add(subtitleLabel);
            var timerLabel = new Label();
            // Shows the full duration as minutes and seconds; for example, 125 s gives 2 and 5.
            timerLabel.Text = string.Format(Strings.BenchPhaseFmt(), durationSeconds / 60, durationSeconds % 60);
            timerLabel.ForeColor = Color.FromArgb(253, 230, 138);
            timerLabel.Font = new Font(Strings.FontSegoeUi(), 9f, FontStyle.Bold);
            timerLabel.AutoSize = false; timerLabel.TextAlign = ContentAlignment.MiddleRight;
            timerLabel.Size = new Size(370, 34);
            timerLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // A right-anchored label 370 px wide placed 386 px from the right edge, which leaves a
            // 16 px margin.
            timerLabel.Location = new Point(windowWidth - 386, 8);
            overlay.Controls.Add(timerLabel);

            // A 3 px strip along the overlay's bottom edge. The white inner panel starts 1 px wide
            // and the status update resizes it to windowWidth times the run fraction.
            Panel progBg = new Panel();
            progBg.Dock = DockStyle.Bottom; progBg.Height = 3;
            progBg.BackColor = Color.FromArgb(30, 32, 42);
            Panel progressBar = new Panel();
            progressBar.Location = new Point(0, 0); progressBar.Size = new Size(1, 3);
            progressBar.BackColor = Color.White;
            progBg.Controls.Add(progressBar);
            overlay.Controls.Add(progBg);

            Panel renderPanel = new Panel();
            renderPanel.Dock = DockStyle.Fill;
            renderPanel.BackColor = Color.Black;
            // The Fill panel is added before the Top overlay. WinForms docks controls from the
            // back of the z-order, so the overlay claims its strip first and the render panel
            // fills what remains.
            form.Controls.Add(renderPanel);
            form.Controls.Add(overlay);

            // KeyPreview lets the form see Escape before any child control does. An abort that
            // ends up with fewer than 60 recorded frames makes RunBenchmark return null.
            form.KeyDown += delegate(object s, KeyEventArgs e) { if (e.KeyCode == Keys.Escape) { abortRequested = true; form.Close(); } };
            form.FormClosed += delegate(object s, FormClosedEventArgs e) { formClosed = true; };

            // Pre-sizes for about 160 frames per second, capped at 220000; a 60 s run reserves
            // 9600 entries.
            List<double> frameTimes = new List<double>(Math.Min(220000, durationSeconds * 160));
            // The sampler adds about two samples per second; the extra 10 is headroom.
            List<SessionSample> samples = new List<SessionSample>(durationSeconds * 2 + 10);
            // Summed by the sampler thread from each reading's page-fault count and passed to
            // BuildReport as the run total.
            long hardFaultTotal = 0;
            // startLocal becomes the report's start time. startUtc is the cutoff for the
            // hardware-event count in BuildReport.
            DateTime startLocal = DateTime.Now;
            DateTime startUtc = DateTime.UtcNow;

            // Replaced by the render thread with the driver's GL_RENDERER string once a context
            // exists.
            string rendererName = Strings.OpenGlTierUnknown();
            bool glReady = false;
            // Names in this set are skipped in both the baseline and the periodic process scans,
            // compared case-insensitively.
            HashSet<string> ignoredProcesses = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                Strings.IgnoredProcess1(), Strings.IgnoredProcess2(),
                Strings.IgnoredProcess3(), Strings.IgnoredProcess4(),
                Strings.IgnoredProcess5(), Strings.IgnoredProcess6(),
                Strings.IgnoredProcess7(), Strings.IgnoredProcess8(),
                Strings.IgnoredProcess9(), Strings.IgnoredProcess10(),
                Strings.IgnoredProcess11(), Strings.IgnoredProcess12(), Strings.IgnoredProcess13(),
                Strings.IgnoredProcess14(), Strings.IgnoredProcess15(),
                Strings.IgnoredProcess16(), Strings.IgnoredProcess17(),
                Strings.IgnoredProcess18(), Strings.IgnoredProcess19(),
                Strings.IgnoredProcess20(), Strings.IgnoredProcess21(),
                Strings.IgnoredProcess22(), Strings.IgnoredProcess23(),
                Strings.IgnoredProcess24(), Strings.IgnoredProcess25(),
                Strings.IgnoredProcess26(), Strings.IgnoredProcess27()
            };
            // cpuTotals holds each process name's cumulative CPU seconds before load begins, as a
            // baseline. processRecords holds per-name peaks that the sampler writes; it is locked
            // because the main thread reads it after the run.
            Dictionary<string, double> cpuTotals = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, BackgroundProcess> processRecords = new Dictionary<string, BackgroundProcess>(StringComparer.OrdinalIgnoreCase);
            try
            {
                // Processes that share a name are summed under that name. A process whose times
                // cannot be read is skipped by the inner catch, and each Process object is
                // disposed either way.
                foreach (Process pp in Process.GetProcesses())
                {
                    try
                    {
                        if (ignoredProcesses.Contains(pp.ProcessName)) continue;
                        double c0; cpuTotals.TryGetValue(pp.ProcessName, out c0);
                        cpuTotals[pp.ProcessName] = c0 + pp.TotalProcessorTime.TotalSeconds;
                    }
                    catch { }
                    finally { try { pp.Dispose(); } catch { } }
                }
            }
            catch { }

            // One instance is shared by the load threads, the sampler and the render loop.
            StopSignal stopSignal = new StopSignal();
            long workCounter = 0;
            // Uses half the logical processors, kept between 1 and 12: 8 gives 4, 32 gives 12, and
            // 1 gives 1.
            int cpuThreadCount = Math.Max(1, Math.Min(12, Environment.ProcessorCount / 2));
            // Each load thread idles in 40 ms sleeps while LoadCpu is false. While it is true, the
            // thread runs batches of 250000 dependent square-root steps and adds one to
            // workCounter per batch; that count becomes cpuScore.
            ThreadStart cpuThreadStart = new ThreadStart(delegate
            {
                double acc = 1.0001;
                while (!stopSignal.Done)
                {
                    if (!stopSignal.LoadCpu)
                    {
                        Thread.Sleep(40);
                        continue;
                    }
                    for (int j = 0; j < 250000; j++) acc = Math.Sqrt(acc * 1.0000003 + 0.123456) * 0.9999997 + 1.0;
                    Interlocked.Increment(ref workCounter);
                }
                // Gives acc a use after the loop, so the computation has an observable result.
                GC.KeepAlive(acc);
            });
            var cpuThreads = new List<Thread>();
            for (int ti = 0; ti < cpuThreadCount; ti++)
            {
                // BelowNormal priority lets the AboveNormal render thread keep its timing while
                // the load threads compete for the remaining cores.
                Thread ct = new Thread(cpuThreadStart) { IsBackground = true, Priority = ThreadPriority.BelowNormal };
                ct.Start();
                cpuThreads.Add(ct);
            }

            LiveHealthProbe monitor = new LiveHealthProbe();
            monitor.Start();
            NativeSystemInfo.GetCpuUsage();
            // Written by the render thread and copied into the status text it posts to the UI
            // thread.
            int currentFps = 0, lowFps = 0;
            // Replaced by the sampler every half second and read by the render loop for the status
            // line, without a lock.
            ScanSummary lastGpuTelemetry = new ScanSummary();
            // The render loop updates stage (1 to 5) and the seconds left; the UI callback shows
            // them.
            int stage = 1, remainingSeconds = durationSeconds;

            // background system sampler
            Thread workerThread = new Thread(delegate()
            {
                // Counts half-second samples. Every fifth tick, about every 2.5 s, also scans
                // processes.
                int tick = 0;
                while (!stopSignal.Done)
                {
                    // Sleeps first, so the first sample arrives about 0.5 s after the render
                    // thread starts this thread, which it does only once GL setup is done.
                    Thread.Sleep(500);
                    // Checks Done again after the sleep so no sample is added once the run has
                    // stopped.
                    if (stopSignal.Done) return;
                    tick++;
                    SessionSample sample = new SessionSample();
                    sample.Time = DateTime.Now;
                    sample.GameTitle = Strings.SampleSource();
                    sample.IsUnderLoad = true;
                    sample.CpuPercent = NativeSystemInfo.GetCpuUsage();
                    MemoryInfo memory = NativeSystemInfo.GetMemoryInfo();
                    sample.RamUsedMb = memory.UsedMb;
                    sample.RamAvailableMb = memory.AvailableMb;
                    sample.RamLoadPercent = memory.LoadPercent;
                    double resolution = NativeSystemInfo.GetTimerResolutionMs();
                    // Uses 1 ms when the reported resolution is not positive.
                    sample.TimerMs = resolution > 0 ? resolution : 1.0;
                    // Measures how far a 2 ms sleep runs past its expected length, given the timer
                    // resolution (at least 0.5 ms). With a 1.0 ms timer, the expected time is 3.0
                    // ms; an actual 3.4 ms gives 400 µs of overshoot. A shorter sleep clamps to 0.
                    double expectedMs = 2.0 + Math.Max(0.5, sample.TimerMs);
                    long sleepStart = Stopwatch.GetTimestamp();
                    Thread.Sleep(2);
                    double actualMs = (Stopwatch.GetTimestamp() - sleepStart) * 1000.0 / Stopwatch.Frequency;
                    sample.TimerOvershootUs = Math.Max(0.0, (actualMs - expectedMs) * 1000.0);
                    HealthReading reading = monitor.Read();
                    // DPC and interrupt time are stored as one combined percentage.
                    sample.DpcInterruptPercent = reading.DpcPercent + reading.InterruptPercent;
                    sample.BackgroundCpuPercent = reading.BackgroundCpuPercent;
                    sample.HardFaultRate = reading.HardFaultRate;
                    // Adds this reading's page faults to the run total passed to BuildReport.
                    hardFaultTotal += reading.PageFaultCount;
                    sample.ThrottlePercent = reading.ThrottlePercent;
                    sample.MaxClockMhz = reading.MaxClockMhz;
                    sample.MinClockMhz = reading.MinClockMhz;
                    sample.IsThrottling = reading.IsThrottling;
                    ScanSummary telemetry = GpuTuner.ReadGpuTelemetry();
                    // Kept even when HasData is false; the status line then shows the renderer
                    // name instead.
                    lastGpuTelemetry = telemetry;
                    if (telemetry.HasData)
                    {
                        sample.HasGpuData = true;
                        sample.GpuClockMhz = telemetry.CoreClock;
                        sample.GpuMemoryClockMhz = telemetry.MemoryClock;
                        sample.GpuTemperature = telemetry.Temperature;
                        sample.GpuHotspot = telemetry.HotspotTemperature;
                        sample.GpuFanRpm = telemetry.FanRpm;
                        sample.GpuLoad = telemetry.GpuLoad;
                        sample.GpuPowerWatts = telemetry.PowerWatts;
                    }
                    if (tick % 5 == 0)
                    {
                        try
                        {
                            // Fresh per-name totals for this scan, summed across same-name
                            // processes in the same way as the baseline.
                            Dictionary<string, double> cpuNow = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
                            Dictionary<string, long> memoryNow = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
                            foreach (Process pp in Process.GetProcesses())
                            {
                                try
                                {
                                    string n = pp.ProcessName;
                                    if (ignoredProcesses.Contains(n)) continue;
                                    double c0; cpuNow.TryGetValue(n, out c0);
                                    cpuNow[n] = c0 + pp.TotalProcessorTime.TotalSeconds;
                                    long m0; memoryNow.TryGetValue(n, out m0);
                                    // Working set in whole MiB, since integer division by 1048576
                                    // drops the remainder.
                                    memoryNow[n] = m0 + pp.WorkingSet64 / 1048576L;
                                }
                                catch { }
                                finally { try { pp.Dispose(); } catch { } }
                            }
                            // processRecords is locked because the main thread reads it after the
                            // run.
                            lock (processRecords)
                            {
                                foreach (KeyValuePair<string, double> kv in cpuNow)
                                {
                                    double baseline; cpuTotals.TryGetValue(kv.Key, out baseline);
                                    // CPU seconds used since the baseline. A name with no baseline
                                    // counts its whole total. The delta is clamped at 0 because a
                                    // name's sum can fall when some of its processes exit. For
                                    // example, a baseline of 12.5 s and 15.0 s now gives 2.5 s.
                                    double delta = Math.Max(0.0, kv.Value - baseline);
                                    long mb; memoryNow.TryGetValue(kv.Key, out mb);
                                    BackgroundProcess record;
                                    if (!processRecords.TryGetValue(kv.Key, out record))
                                    {
                                        record = new BackgroundProcess { Name = kv.Key };
                                        processRecords[kv.Key] = record;
                                    }
                                    // Each record keeps the largest CPU delta and the largest
                                    // memory seen over all scans. SampleCount counts the scans
                                    // that included the name.
                                    if (delta > record.CpuSeconds) record.CpuSeconds = delta;
                                    if (mb > record.MemoryMb) record.MemoryMb = mb;
                                    record.SampleCount++;
                                }
                            }
                        }
                        catch { }
                    }
                    // The list is locked because BuildReport reads it only after this thread has
                    // been joined or told to stop.
                    lock (samples) samples.Add(sample);
                }
            }) { IsBackground = true };

            // render loop
            Thread renderThread = new Thread(delegate()
            {
                // Waits up to 50 × 20 ms = 1 s for the render panel's window handle, and gives up
                // if the form closes first.
                for (int wait = 0; !formClosed && !renderPanel.IsHandleCreated && wait < 50; wait++) Thread.Sleep(20);
                if (formClosed || !renderPanel.IsHandleCreated) return;

                IntPtr hwnd = IntPtr.Zero;
                int width = windowWidth;
                // Placeholder sizes, replaced inside the Invoke below by the panel's real client
                // size.
                int height = windowHeight - 54;
                try
                {
                    // Handle and ClientSize are read on the UI thread through Invoke, with a
                    // minimum of 320x240. If the form is already gone, Invoke throws and the
                    // thread exits without touching GL.
                    form.Invoke(new Action(delegate
                    {
                        hwnd = renderPanel.Handle;
                        width = Math.Max(320, renderPanel.ClientSize.Width);
                        height = Math.Max(240, renderPanel.ClientSize.Height);
                    }));
                }
                catch { return; }
                // Each failure from here to context creation releases what it acquired and posts
                // Close to the form, so Application.Run returns.
                IntPtr hdc = GetDC(hwnd);
                if (hdc == IntPtr.Zero) { try { form.BeginInvoke(new Action(delegate { form.Close(); })); } catch { } return; }

                // Requests a double-buffered 32-bit RGBA window format with a 24-bit depth buffer.
                // ChoosePixelFormat returns the closest match's index, or 0 when none matches.
                PixelFormatDescriptor pfd = new PixelFormatDescriptor();
                pfd.Size = (ushort)Marshal.SizeOf(typeof(PixelFormatDescriptor));
                pfd.Version = 1;
                pfd.Flags = PFD_DRAW_TO_WINDOW | PFD_SUPPORT_OPENGL | PFD_DOUBLEBUFFER;
                pfd.PixelType = PFD_TYPE_RGBA;
                pfd.ColorBits = 32;
                pfd.DepthBits = 24;
                pfd.LayerType = PFD_MAIN_PLANE;
                int fmt = ChoosePixelFormat(hdc, ref pfd);
                if (fmt == 0 || !SetPixelFormat(hdc, fmt, ref pfd))
                {
                    ReleaseDC(hwnd, hdc);
                    try { form.BeginInvoke(new Action(delegate { form.Close(); })); } catch { }
                    return;
                }
                // The context becomes current only on this thread, so every GL call and GetGLProc
                // lookup below must stay on this thread.
                IntPtr hglrc = wglCreateContext(hdc);
                if (hglrc == IntPtr.Zero || !wglMakeCurrent(hdc, hglrc))
                {
                    if (hglrc != IntPtr.Zero) wglDeleteContext(hglrc);
                    ReleaseDC(hwnd, hdc);
                    try { form.BeginInvoke(new Action(delegate { form.Close(); })); } catch { }
                    return;
                }
                // The finally block always sets Done, detaches and deletes the context, releases
                // the DC and closes the form, whether the loop finished, was aborted or threw.
                try
                {
                    IntPtr rendererPtr = glGetString(GL_RENDERER);
                    if (rendererPtr != IntPtr.Zero) rendererName = Marshal.PtrToStringAnsi(rendererPtr) ?? Strings.OpenGlTierUnknown();

                    // The function name comes from the resource strings. A missing extension or a
                    // throwing call only leaves vsync as the driver set it.
                    var setSwap = GetGLProc<WglSwapIntervalEXT>(Strings.FuncWglSwapIntervalEXT());
                    if (setSwap != null) { try { setSwap(0); } catch { } }

                    // A location of -1 means "not found". The per-frame setters skip such
                    // uniforms, and prog stays 0 unless linking succeeds.
                    UInt32 prog = 0;
                    int locRes = -1, locTime = -1, locPhase = -1, locUltra = -1;
                    var createShader = GetGLProc<GlCreateShader>(Strings.FuncGlCreateShader());
                    var sSrc = GetGLProc<GlShaderSource>(Strings.FuncGlShaderSource());
                    var cComp = GetGLProc<GlCompileShader>(Strings.FuncGlCompileShader());
                    var gShader = GetGLProc<GlGetShaderiv>(Strings.FuncGlGetShaderiv());
                    var cProg = GetGLProc<GlCreateProgram>(Strings.FuncGlCreateProgram());
                    var aShader = GetGLProc<GlAttachShader>(Strings.FuncGlAttachShader());
                    var lProg = GetGLProc<GlLinkProgram>(Strings.FuncGlLinkProgram());
                    var gProg = GetGLProc<GlGetProgramiv>(Strings.FuncGlGetProgramiv());
                    var uProg = GetGLProc<GlUseProgram>(Strings.FuncGlUseProgram());
                    var getLoc = GetGLProc<GlGetUniformLocation>(Strings.FuncGlGetUniformLocation());
                    var u1 = GetGLProc<GlUniform1f>(Strings.FuncGlUniform1f());
                    var u2 = GetGLProc<GlUniform2f>(Strings.FuncGlUniform2f());
                    var dShader = GetGLProc<GlDeleteShader>(Strings.FuncGlDeleteShader());
                    var dProg = GetGLProc<GlDeleteProgram>(Strings.FuncGlDeleteProgram());

                    // The shader path runs only when these three entry points resolved. Otherwise
                    // glReady stays false and each frame uses DrawSceneFallback.
                    if (createShader != null && cProg != null && uProg != null)
                    {
                        uint vShader = createShader(GL_VERTEX_SHADER);
                        sSrc(vShader, 1, new string[] { VertShaderSrc }, null);
                        cComp(vShader);
                        // A status of 0 means compilation failed; any other value means it
                        // succeeded.
                        int vStat; gShader(vShader, GL_COMPILE_STATUS, out vStat);

                        uint fShader = createShader(GL_FRAGMENT_SHADER);
                        sSrc(fShader, 1, new string[] { FragShaderSrc }, null);
                        cComp(fShader);
                        int fStat; gShader(fShader, GL_COMPILE_STATUS, out fStat);

                        // The program is linked only when both shaders compiled.
                        if (vStat != 0 && fStat != 0)
                        {
                            prog = cProg();
                            aShader(prog, vShader); aShader(prog, fShader);
                            lProg(prog);
                            int pStat; gProg(prog, GL_LINK_STATUS, out pStat);

                            // The program is bound once here and stays bound for the whole loop,
                            // so each frame only sets uniforms and draws the quad.
                            if (pStat != 0)
                            {
                                glReady = true;
                                uProg(prog);
                                locRes = getLoc(prog, Strings.GlslUniResolution());
                                locTime = getLoc(prog, Strings.GlslUniTime());
                                locPhase = getLoc(prog, Strings.GlslUniPhase());
                                locUltra = getLoc(prog, Strings.GlslUniUltra());
                            }
                            else
                            {
                                // A program that failed to link is deleted and prog reset to 0, so
                                // the cleanup after the loop does not delete it again.
                                dProg(prog); prog = 0;
                            }
                        }
                        // Deleting the shaders after linking only marks them; GL keeps attached
                        // shaders alive until their program is deleted.
                        if (dShader != null) { dShader(vShader); dShader(fShader); }
                    }
                    glViewport(0, 0, width, height);
                    glClearColor(0.03f, 0.03f, 0.045f, 1f);
                    // Depth testing is needed only by the fallback's 3D lines; the full-screen
                    // quad does not use depth.
                    if (!glReady) glEnable(GL_DEPTH_TEST);

                    // The sampler starts only after GL setup, so its samples cover rendering time.
                    // If setup failed earlier, the sampler never starts.
                    workerThread.Start();
                    Stopwatch runClock = Stopwatch.StartNew();
                    long lastRenderStamp = Stopwatch.GetTimestamp();
                    double freqTicks = Stopwatch.Frequency;
                    // A sliding window of at most 90 recent frame times for the live readout, kept
                    // separate from the report's frameTimes.
                    Queue<double> recentFrames = new Queue<double>(120);
                    double lastStatus = 0;
                    while (!abortRequested && !formClosed)
                    {
                        // Stage boundaries fall at 24%, 48%, 72% and 86% of the run. For 100 s:
                        // stage 1 covers 0–24 s, 2 covers 24–48 s, 3 covers 48–72 s, 4 covers
                        // 72–86 s, and 5 covers 86–100 s. phaseValue rises from 0 to 2 over the
                        // run, and stages 4–5 turn on the CPU load threads.
                        double elapsed = runClock.Elapsed.TotalSeconds;
                        if (elapsed >= durationSeconds) break;
                        double p = elapsed / durationSeconds;
                        float phaseValue = (float)(p * 2.0);
                        stage = p < 0.24 ? 1 : (p < 0.48 ? 2 : (p < 0.72 ? 3 : (p < 0.86 ? 4 : 5)));
                        bool heavy = stage >= 4;
                        stopSignal.LoadCpu = heavy;
                        // Rounds up, so 100 − 12.3 s shows 88 s left.
                        remainingSeconds = Math.Max(0, (int)Math.Ceiling(durationSeconds - elapsed));

                        if (glReady)
                        {
                            // Resolution, elapsed seconds, phase and mode are sent every frame;
                            // the shader derives all motion from u_time.
                            if (locRes >= 0) u2(locRes, width, height);
                            if (locTime >= 0) u1(locTime, (float)elapsed);
                            if (locPhase >= 0) u1(locPhase, phaseValue);
                            if (locUltra >= 0) u1(locUltra, ultraMode ? 1f : 0f);

                            // Immediate-mode quad covering clip space, so the fragment shader runs
                            // once per pixel.
                            glBegin(GL_QUADS);
                            glVertex2f(-1f, -1f);
                            glVertex2f(1f, -1f);
                            glVertex2f(1f, 1f);
                            glVertex2f(-1f, 1f);
                            glEnd();
                        }
                        else
                        {
                            DrawSceneFallback((float)elapsed, width, height);
                        }

                        SwapBuffers(hdc);

                        // Captures one frame after 3.2 s, then clears the path so this block runs
                        // once. continue skips frame timing for this frame, and resetting
                        // lastRenderStamp keeps the capture time out of the next frame's
                        // measurement.
                        if (!string.IsNullOrEmpty(screenshotPath) && elapsed >= 3.2)
                        {
                            string capPath = screenshotPath;
                            screenshotPath = null;
                            try
                            {
                                // Three bytes per pixel in BGR order match the byte layout of a
                                // 24bpp GDI+ bitmap. GL returns rows bottom-up while the bitmap
                                // stores them top-down. Copying row by row flips the order and
                                // honours Stride; at 1280 px a row is 3840 bytes.
                                byte[] pixels = new byte[width * height * 3];
                                glReadPixels(0, 0, width, height, GL_BGR, GL_UNSIGNED_BYTE, pixels);
                                using (Bitmap bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                                {
                                    var bmpData = bmp.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                                    for (int rowIdx = 0; rowIdx < height; rowIdx++)
                                    {
                                        Marshal.Copy(pixels, ((height - 1 - rowIdx) * width * 3), IntPtr.Add(bmpData.Scan0, rowIdx * bmpData.Stride), width * 3);
                                    }
                                    bmp.UnlockBits(bmpData);
                                    bmp.Save(capPath, System.Drawing.Imaging.ImageFormat.Png);
                                }
                            }
                            catch { }
                            lastRenderStamp = Stopwatch.GetTimestamp();
                            continue;
                        }

                        long tNow = Stopwatch.GetTimestamp();
                        // Frame time is the interval between consecutive swaps, in milliseconds.
                        double frameMs = (tNow - lastRenderStamp) * 1000.0 / freqTicks;
                        lastRenderStamp = tNow;
                        // Frames count only after a 2 s warm-up and only between 0.05 ms and 2000
                        // ms. Frames from the heavy stages 4–5 feed the live readout but not
                        // frameTimes, so the report's frame statistics cover stages 1–3 only.
                        if (elapsed >= 2.0 && !heavy && frameMs > 0.05 && frameMs < 2000.0) { frameTimes.Add(frameMs); recentFrames.Enqueue(frameMs); if (recentFrames.Count > 90) recentFrames.Dequeue(); }
                        else if (elapsed >= 2.0 && frameMs > 0.05 && frameMs < 2000.0) { recentFrames.Enqueue(frameMs); if (recentFrames.Count > 90) recentFrames.Dequeue(); }

                        // Refreshes the overlay at most every 0.25 s of run time.
                        if (elapsed - lastStatus >= 0.25 && !formClosed)
                        {
                            lastStatus = elapsed;

                            // Needs at least 5 recent frames. The window holds at most 90, and for
                            // any n below 100, (int)(n * 0.99) is n − 1, so lowFps always comes
                            // from the single slowest recent frame.
                            if (recentFrames.Count >= 5)
                            {
                                double[] arr = recentFrames.ToArray();
                                Array.Sort(arr);
                                double avgMs = arr.Average();
                                double one = arr[Math.Min(arr.Length - 1, (int)(arr.Length * 0.99))];
                                // Math.Max(0.1, ...) keeps the division finite and caps the shown
                                // rate at 10000 fps.
                                currentFps = (int)Math.Round(1000.0 / Math.Max(0.1, avgMs));
                                lowFps = (int)Math.Round(1000.0 / Math.Max(0.1, one));
                            }
                            string tag = stage == 1 ? Strings.BenchPhase1Tag() : (stage == 2 ? Strings.BenchPhase2Tag() : (stage == 3 ? Strings.BenchPhase3Tag() : (stage == 4 ? Strings.BenchPhase4Tag() : Strings.BenchPhase5Tag())));
                            ScanSummary telemetry = lastGpuTelemetry;
                            string tInfo = telemetry.HasData
                                ? string.Concat(new object[] { telemetry.CoreClock, Strings.TelemetrySeparator1(), telemetry.Temperature, Strings.TelemetrySeparator2(), telemetry.HotspotTemperature, Strings.TelemetrySeparator3(), telemetry.PowerWatts, Strings.TelemetryTail() })
                                : rendererName;
                            // The bar's width follows the run fraction; at p = 0.5 on a 1280 px
                            // window it is 640 px.
                            int pw = Math.Max(1, (int)(windowWidth * Math.Min(1.0, p)));
                            try
                            {
                                // BeginInvoke posts the update without blocking the render thread.
                                // The values are computed before posting, and formClosed is
                                // checked again on the UI thread, since the form may close before
                                // the update runs.
                                form.BeginInvoke(new Action(delegate
                                {
                                    if (formClosed) return;
                                    titleLabel.Text = Strings.BenchPhaseLabel() + tag;
                                    subtitleLabel.Text = string.Format(Strings.BenchSubStatsFmt(), currentFps, lowFps, tInfo);
                                    timerLabel.Text = string.Format(Strings.BenchPhaseFmt(), remainingSeconds / 60, remainingSeconds % 60);
                                    progressBar.Width = pw;
                                }));
                            }
                            catch { }
                        }
                    }
                    // Waits for the GPU to finish queued work before the program is deleted and
                    // the context torn down.
                    glFinish();
                    if (prog != 0 && dProg != null) dProg(prog);
                }
                finally
                {
                    stopSignal.Done = true;
                    wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
                    wglDeleteContext(hglrc);
                    ReleaseDC(hwnd, hdc);
                    // Closes the form after a normal timeout so Application.Run returns. If the
                    // user already closed it, there is nothing to do.
                    try { if (!formClosed) form.BeginInvoke(new Action(delegate { form.Close(); })); } catch { }
                }
            }) { IsBackground = true, Priority = ThreadPriority.AboveNormal };

            // Starting the render thread on Shown means the window exists and is visible when the
            // thread waits for the panel handle.
            form.Shown += delegate(object s, EventArgs e) { renderThread.Start(); };
            // Blocks this thread in the form's message loop until the form closes, by Escape, the
            // close button, or the render thread posting Close.
            Application.Run(form);
            // Set again here so the load and sampler loops end even if the render thread returned
            // before its finally block could run.
            stopSignal.Done = true;
            // The joins have time limits; all these threads are background threads, so one that is
            // still running does not keep the process alive.
            try { renderThread.Join(2500); } catch { }
            try { workerThread.Join(1500); } catch { }
            // An aborted run with fewer than 60 recorded frames yields no report; an abort with
            // more frames is still reported.
            if (abortRequested && frameTimes.Count < 60) return null;

            // Runs after the load threads have stopped, so the copy test does not compete with
            // them.
            double memoryBandwidth = RunCpuBench();
            List<BackgroundProcess> topProcesses;
            // Keeps names with at least 0.4 CPU seconds or 220 MB, ranks them by CPU × 40 + MB ×
            // 0.25, and takes the top 5. For example, 2 s and 500 MB scores 205, which ranks below
            // 0.5 s and 1000 MB at 270.
            lock (processRecords)
            {
                topProcesses = processRecords.Values
                    .Where(r => r.CpuSeconds >= 0.4 || r.MemoryMb >= 220L)
                    .OrderByDescending(r => r.CpuSeconds * 40.0 + r.MemoryMb * 0.25)
                    .Take(5)
                    .ToList();
            }
            // Load runs only in stages 4–5, the last 28% of the run, so the score is completed
            // batches × 10 per loaded second. For example, 560 batches in a 100 s run gives 560 ×
            // 10 / 28 = 200.
            int cpuScore = (int)Math.Round(Interlocked.Read(ref workCounter) * 10.0 / Math.Max(1.0, durationSeconds * 0.28));
            return BuildReport(startLocal, startUtc, ultraMode, rendererName, frameTimes, samples, topProcesses, cpuScore, memoryBandwidth, hardFaultTotal);
        }

        /// <summary>
        /// Fixed-function scene used when the shader path is unavailable: a floor grid and a wavy
        /// ring of line segments, spun by elapsed time. The projection and modelview matrices are
        /// rebuilt every frame, and Math.Max guards a zero height in the aspect ratio.
        /// </summary>
        private static void DrawSceneFallback(float t, int w, int h)
        {
            glClear(GL_COLOR_BUFFER_BIT | GL_DEPTH_BUFFER_BIT);
            glMatrixMode(GL_PROJECTION);
            glLoadIdentity();
            double aspect = (double)w / Math.Max(1, h);
            glFrustum(-0.6 * aspect, 0.6 * aspect, -0.6, 0.6, 1.0, 50.0);
            glMatrixMode(GL_MODELVIEW);
            glLoadIdentity();
            glTranslatef(0f, 0f, -5.5f);
            // Rotates 36 degrees per second of t, a full turn every 10 s.
            glRotatef(t * 36f, 0.4f, 1f, 0.2f);
            glBegin(GL_LINES);
            // Draws 33 lines each way at 0.45 spacing (x or z from −7.2 to 7.2), each spanning −7
            // to 7 on the floor plane y = −1.8.
            for (int i = -16; i <= 16; i++)
            {
                glColor3f(0.18f, 0.20f, 0.26f);
                glVertex3f(i * 0.45f, -1.8f, -7f); glVertex3f(i * 0.45f, -1.8f, 7f);
                glVertex3f(-7f, -1.8f, i * 0.45f); glVertex3f(7f, -1.8f, i * 0.45f);
            }
            // Each of the 36 segments joins two points 0.3 apart in angle. The radius pulses with
            // t, and the height oscillates at twice the angle.
            for (int i = 0; i < 36; i++)
            {
                float ang = i * 0.1745f + t;
                float r = 1.6f + 0.35f * (float)Math.Sin(t * 2f + i);
                glColor3f(0.95f, 0.95f, 1.0f);
                glVertex3f((float)Math.Cos(ang) * r, (float)Math.Sin(ang * 2f) * 0.9f, (float)Math.Sin(ang) * r);
                glVertex3f((float)Math.Cos(ang + 0.3f) * r, (float)Math.Sin((ang + 0.3f) * 2f) * 0.9f, (float)Math.Sin(ang + 0.3f) * r);
            }
            glEnd();
        }

        /// <summary>
        /// Measures memory-copy bandwidth in GiB per second, rounded to one decimal. It returns 0
        /// if anything throws or the timed span is under 1 ms.
        /// </summary>
        private static double RunCpuBench()
        {
            try
            {
                // Uses half the logical processors, kept between 2 and 6, so the arrays total 64
                // to 192 MiB.
                int threads = Math.Max(2, Math.Min(6, Environment.ProcessorCount / 2));
                const int N = 16_777_216;
                const int PASSES = 6;
                // Two 16 MB arrays per thread measure sustained memory read+write bandwidth.
                var srcPerThread = new byte[threads][];
                var dstPerThread = new byte[threads][];
                for (int i = 0; i < threads; i++)
                {
                    srcPerThread[i] = new byte[N];
                    dstPerThread[i] = new byte[N];
                    // Writes one byte per 4096 and does one untimed full copy, so every page of
                    // both arrays is touched before the timed passes.
                    for (int j = 0; j < N; j += 4096)
                    {
                        srcPerThread[i][j] = (byte)(j + i);
                        dstPerThread[i][j] = 1;
                    }
                    Buffer.BlockCopy(srcPerThread[i], 0, dstPerThread[i], 0, N);
                }
                // The workers block on the event until it is set, so they start copying together
                // and the stopwatch covers their combined run. The 5 ms sleep gives them time to
                // reach WaitOne.
                ManualResetEvent go = new ManualResetEvent(false);
                Thread[] workers = new Thread[threads];
                for (int t = 0; t < threads; t++)
                {
                    int idx = t;
                    workers[idx] = new Thread(delegate()
                    {
                        go.WaitOne();
                        byte[] s = srcPerThread[idx];
                        byte[] dst = dstPerThread[idx];
                        for (int p = 0; p < PASSES; p++)
                            Buffer.BlockCopy(s, 0, dst, 0, N);
                    }) { IsBackground = true, Priority = ThreadPriority.AboveNormal };
                    workers[idx].Start();
                }
                Thread.Sleep(5);
                Stopwatch sw = Stopwatch.StartNew();
                go.Set();
                // Each join waits at most 4000 ms.
                for (int i = 0; i < threads; i++) workers[i].Join(4000);
                sw.Stop();
                go.Close();
                if (sw.Elapsed.TotalSeconds > 1e-3)
                {
                    double bytesCopied = (double)threads * PASSES * 2L * N; // read+write per pass
                    // For example, 4 threads × 6 passes × 2 × 16 MiB = 768 MiB, which is 0.75 GiB;
                    // if that takes 0.25 s, the result is 3.0.
                    double gbPerSec = (bytesCopied / (1024.0 * 1024.0 * 1024.0)) / sw.Elapsed.TotalSeconds;
                    return Math.Round(gbPerSec, 1);
                }
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Builds the report from frame times, half-second samples, top processes and the CPU and
        /// memory results. It then scores the report, compares it with a baseline and logs it. The
        /// FPS fields are filled only when there are at least 10 frames, the sample fields only
        /// when there is at least one sample.
        /// </summary>
        private static SessionReport BuildReport(DateTime startLocal, DateTime startUtc, bool ultraMode, string rendererName, List<double> frameMs, List<SessionSample> samples, List<BackgroundProcess> topProcesses, int cpuScore, double memoryBandwidth, long hardFaultTotal)
        {
            var r = new SessionReport();
            r.Started = startLocal;
            r.Ended = DateTime.Now;
            r.Label = ultraMode ? Strings.BenchUltraLabel() : Strings.BenchStandardLabel();
            // SampleCount and LoadedSeconds never drop below 1, even for an empty or very short
            // run.
            r.SampleCount = Math.Max(1, samples.Count);
            r.BackgroundProcesses = topProcesses ?? new List<BackgroundProcess>();
            r.CpuScore = cpuScore;
            r.MemoryBandwidth = memoryBandwidth;
            r.Duration = r.Ended - r.Started;
            r.LoadedSeconds = Math.Max(1, (int)Math.Round(r.Duration.TotalSeconds));
            if (frameMs.Count >= 10)
            {
                r.HasFps = true;
                r.FrameCount = frameMs.Count;
                double avg = frameMs.Average();
                r.MedianFps = avg;
                r.AverageFps = avg > 0 ? 1000.0 / avg : 0;
                var sorted = frameMs.OrderBy(x => x).ToList();
                r.FrameTimeVariance = sorted[sorted.Count - 1];
                // A stutter is a frame over 2.5 × the average, but at least 25 ms. A slow frame is
                // one over 2 × the average, but at least 16.7 ms. At a 10 ms average, the cutoffs
                // are 25 ms and 20 ms.
                double cut = Math.Max(25.0, avg * 2.5);
                double slowCut = Math.Max(16.7, avg * 2.0);
                r.StutterCount = frameMs.Count(x => x > cut);
                r.SlowFramePercent = Math.Round(100.0 * frameMs.Count(x => x > slowCut) / frameMs.Count, 2);
                // Compares the average of the first third of frames (at least 5) with the last
                // third, capped at 100%. A head of 8 ms against a tail of 10 ms gives 80%; a
                // faster tail gives 100%. The value stays 0 when either average is 0.05 ms or
                // less, and the score penalty then skips it.
                int headN = Math.Max(5, frameMs.Count / 3);
                double head = frameMs.Take(headN).Average();
                double tail = frameMs.Skip(frameMs.Count - headN).Average();
                if (head > 0.05 && tail > 0.05) r.ConsistencyPercent = Math.Round(Math.Min(100.0, head / tail * 100.0), 1);
                // Averages the slowest 1% of frames, at least one: 2500 frames average the slowest
                // 25, and 50 frames use the single slowest.
                int tail1 = Math.Max(1, (int)Math.Ceiling(sorted.Count * 0.01));
                double tail1Avg = sorted.Skip(sorted.Count - tail1).Average();
                r.OnePercentLowFps = tail1Avg > 0 ? 1000.0 / tail1Avg : 0;
                int tail01N = Math.Max(1, (int)Math.Ceiling(sorted.Count * 0.001));
                double tail01Avg = sorted.Skip(sorted.Count - tail01N).Average();
                r.MaxFps = tail01Avg > 0 ? 1000.0 / tail01Avg : 0;
                // Stability is the 1% low rate as a percentage of the average rate.
                r.StabilityPercent = r.AverageFps > 0 ? 100.0 * r.OnePercentLowFps / r.AverageFps : 0;
                double sqsum = frameMs.Sum(ms => (ms - avg) * (ms - avg));
                r.PointOnePercentLowFps = Math.Sqrt(sqsum / frameMs.Count);
                int winFrames = frameMs.Count;
                // Frame-time buckets: below 4 ms, 4 to 8 ms, 8 to 16 ms inclusive, and above 16
                // ms. Together they cover every frame once.
                r.FramesUnder4MsPercent = 100.0 * frameMs.Count(ms => ms < 4.0) / winFrames;
                r.Frames4To8MsPercent = 100.0 * frameMs.Count(ms => ms >= 4.0 && ms < 8.0) / winFrames;
                r.Frames8To16MsPercent = 100.0 * frameMs.Count(ms => ms >= 8.0 && ms <= 16.0) / winFrames;
                r.FramesOver16MsPercent = 100.0 * frameMs.Count(ms => ms > 16.0) / winFrames;
                // Aims for frames/8 slices, kept between 10 and 60. Stepping by per can produce
                // one extra short group: 2000 frames gives 60 slices and per = 33, so the loop
                // makes 61 groups, the last holding 20 frames. 50 frames gives 10 groups of 5.
                int slices = Math.Min(60, Math.Max(10, winFrames / 8));
                int per = Math.Max(1, winFrames / slices);
                for (int i = 0; i < winFrames; i += per)
                {
                    int gn = Math.Min(per, winFrames - i);
                    if (gn <= 0) break;
                    var g = new List<double>(gn);
                    for (int j = 0; j < gn; j++) g.Add(frameMs[i + j]);
                    double gAvg = g.Average();
                    double gFps = gAvg > 0 ? 1000.0 / gAvg : 0;
                    g.Sort();
                    // Groups have fewer than 100 frames here, so the index picks each group's
                    // slowest frame.
                    double gOne = g[Math.Min(g.Count - 1, (int)(g.Count * 0.99))];
                    double gOnePF = gOne > 0 ? 1000.0 / gOne : 0;
                    r.FpsSeries.Add(gFps);
                    r.OnePercentLowSeries.Add(gOnePF);
                    r.FrameTimeSeries.Add(gAvg);
                    if (gFps > r.MaxSliceFps) r.MaxSliceFps = gFps;
                }
            }
            // The overshoot, DPC/interrupt and CPU series get one point per sample. The GPU series
            // get points only from samples that had GPU data, so they can be shorter.
            if (samples.Count > 0)
            {
                foreach (SessionSample s in samples)
                {
                    r.OvershootSeries.Add(s.TimerOvershootUs);
                    r.DpcInterruptSeries.Add(s.DpcInterruptPercent);
                    r.CpuSeries.Add(s.CpuPercent);
                    if (s.HasGpuData)
                    {
                        r.GpuClockSeries.Add(s.GpuClockMhz);
                        r.GpuHotspotSeries.Add(s.GpuHotspot);
                        r.GpuTemperatureSeries.Add(s.GpuTemperature);
                    }
                }
                var latencies = samples.Select(s => s.TimerOvershootUs).OrderBy(x => x).ToList();
                r.TimerMs = samples.Average(s => s.TimerMs);
                r.AverageOvershootUs = latencies.Average();
                // With 200 samples, this is index 198 of the sorted overshoots.
                r.P99OvershootUs = latencies[Math.Min(latencies.Count - 1, (int)(latencies.Count * 0.99))];
                r.MaxOvershootUs = latencies[latencies.Count - 1];
                // A spike is a sample whose timer overshoot is over 1000 µs, that is, 1 ms.
                r.OvershootSpikeCount = samples.Count(s => s.TimerOvershootUs > 1000.0);
                r.AverageDpcInterruptPercent = samples.Average(s => s.DpcInterruptPercent);
                r.PeakDpcInterruptPercent = samples.Max(s => s.DpcInterruptPercent);
                r.BackgroundCpuPercent = samples.Average(s => s.BackgroundCpuPercent);
                r.HardFaultRate = samples.Average(s => s.HardFaultRate);
                r.HardFaultCount = hardFaultTotal;
                r.AverageCpuPercent = samples.Average(s => s.CpuPercent);
                r.PeakCpuPercent = samples.Max(s => s.CpuPercent);
                // The share of samples at 82% CPU or more.
                r.CpuSaturatedPercent = 100.0 * samples.Count(s => s.CpuPercent >= 82.0) / samples.Count;
                // Throttle figures use only samples with a nonzero throttle percentage; without
                // any, the report keeps its defaults.
                var throttled = samples.Where(s => s.ThrottlePercent > 0).ToList();
                if (throttled.Count > 0)
                {
                    r.ThrottlePercent = (int)Math.Round(throttled.Average(s => (double)s.ThrottlePercent));
                    r.ThrottledMaxClockMhz = throttled.Max(s => s.MaxClockMhz);
                    r.ThrottledMinClockMhz = throttled.Min(s => s.MinClockMhz);
                    r.CpuThrottled = throttled.Any(s => s.IsThrottling);
                }
                var gpuSamples = samples.Where(s => s.HasGpuData).ToList();
                if (gpuSamples.Count > 0)
                {
                    r.HasGpuData = true;
                    r.MaxGpuClockMhz = gpuSamples.Max(s => s.GpuClockMhz);
                    r.MaxGpuTemperature = gpuSamples.Max(s => s.GpuTemperature);
                    r.MaxGpuHotspot = gpuSamples.Max(s => s.GpuHotspot);
                    r.MaxGpuFanRpm = gpuSamples.Max(s => s.GpuFanRpm);
                    r.MaxGpuPowerWatts = gpuSamples.Max(s => s.GpuPowerWatts);
                    r.AverageGpuLoad = gpuSamples.Average(s => (double)s.GpuLoad);
                    r.GpuTooHot = r.MaxGpuHotspot >= 95;
                    // Skips the first two GPU samples, about the first second, and zero clock
                    // readings when looking for the minimum clock. With more than two such
                    // samples, a spread of at least 450 MHz counts as a drop: a max of 1950 and a
                    // min of 1450 give 500.
                    var active = gpuSamples.Skip(2).Where(s => s.GpuClockMhz > 0).ToList();
                    if (active.Count > 2)
                    {
                        r.MinGpuClockMhz = active.Min(s => s.GpuClockMhz);
                        r.GpuClockDropped = r.MaxGpuClockMhz - r.MinGpuClockMhz >= 450;
                    }
                    else
                    {
                        r.MinGpuClockMhz = gpuSamples.Min(s => s.GpuClockMhz);
                    }
                }
                // Memory figures: average and peak RAM used, the lowest available RAM, and the
                // peak load percentage.
                r.AverageRamUsedMb = (ulong)samples.Average(s => (double)s.RamUsedMb);
                r.PeakRamUsedMb = samples.Max(s => s.RamUsedMb);
                r.MinRamAvailableMb = samples.Min(s => s.RamAvailableMb);
                r.PeakRamLoadPercent = samples.Max(s => s.RamLoadPercent);
            }
            // Counts hardware events since the run began and over the last 24 hours. The detail
            // text comes from the run window when there is any, otherwise from the 24-hour window.
            Tuple<int, string> sinceStart = LiveHealthProbe.CountEventsSince(startUtc);
            r.HardwareErrorCount = sinceStart.Item1;
            Tuple<int, string> lastDay = LiveHealthProbe.CountEventsSince(DateTime.UtcNow.AddHours(-24.0));
            r.RecentHardwareErrorCount = lastDay.Item1;
            r.HardwareErrorDetail = !string.IsNullOrEmpty(sinceStart.Item2) ? sinceStart.Item2 : lastDay.Item2;
            // The caption is set only when GPU data exists. It reads high at 90% or more GPU load,
            // and low when GPU load is at most 75% while CPU averages at least 45%; otherwise it
            // uses the normal text.
            if (r.HasGpuData)
            {
                if (r.AverageGpuLoad >= 90.0)
                    r.Caption = Strings.CaptionHighPrefix() + r.AverageGpuLoad.ToString(Strings.NumberFormat()) + Strings.CaptionHighSuffix();
                else if (r.AverageGpuLoad > 0.0 && r.AverageGpuLoad <= 75.0 && r.AverageCpuPercent >= 45.0)
                    r.Caption = Strings.CaptionLowPrefix() + r.AverageGpuLoad.ToString(Strings.NumberFormat()) + Strings.CaptionLowSuffix();
                else
                    r.Caption = Strings.CaptionNormal();
            }
            // Starts at 100 and subtracts one fixed penalty per condition, then rounds and clamps
            // to 10..100. For example, 60% stability (−10), 1.5% slow frames (−5) and a 91 °C
            // hotspot (−6) give 79.
            double score = 100.0;
            if (r.HasFps)
            {
                if (r.StabilityPercent < 55.0) score -= 18.0;
                else if (r.StabilityPercent < 68.0) score -= 10.0;
                if (r.SlowFramePercent >= 3.0) score -= 10.0;
                else if (r.SlowFramePercent >= 1.2) score -= 5.0;
                if (r.ConsistencyPercent > 0.0 && r.ConsistencyPercent < 93.0) score -= 8.0;
            }
            if (r.GpuTooHot) score -= 12.0;
            else if (r.MaxGpuHotspot >= 90) score -= 6.0;
            if (r.CpuThrottled) score -= 10.0;
            if (r.GpuClockDropped) score -= 8.0;
            if (r.TimerMs > 1.25) score -= 6.0;
            if (r.P99OvershootUs > 2500.0) score -= 14.0;
            else if (r.P99OvershootUs > 1200.0) score -= 7.0;
            if (r.AverageDpcInterruptPercent >= 6.0) score -= 8.0;
            if (r.BackgroundCpuPercent >= 45.0) score -= 6.0;
            if (r.HardFaultRate >= 25.0) score -= 8.0;
            // The low-memory penalty needs all three: a nonzero minimum below 768 MB available and
            // a peak use of at least 4096 MB.
            if (r.MinRamAvailableMb > 0UL && r.MinRamAvailableMb < 768UL && r.PeakRamUsedMb >= 4096UL) score -= 7.0;
            // Penalises total background CPU above 15% of the run length, with a floor of 4 s; a
            // 100 s run allows 15 s.
            if (r.BackgroundProcesses.Sum(t => t.CpuSeconds) > Math.Max(4.0, r.Duration.TotalSeconds * 0.15)) score -= 7.0;
            // An error during the run costs 25 points; an error only in the last 24 hours costs
            // 10.
            if (r.HardwareErrorCount > 0) score -= 25.0;
            else if (r.RecentHardwareErrorCount > 0) score -= 10.0;
            r.Score = Math.Max(10, Math.Min(100, (int)Math.Round(score)));
            // The baseline comparison and the log entry both run after the score is final, so both
            // include it.
            r.Summary = SessionMonitor.CompareToBaseline(r);
            SessionMonitor.AppendToLog(r);
            Logger.Write(string.Format(Strings.BenchLogFmt(), new object[] { rendererName, r.Score, r.AverageFps, r.OnePercentLowFps, r.ConsistencyPercent, r.MemoryBandwidth, r.MaxGpuClockMhz, r.MaxGpuHotspot, r.HardwareErrorCount }));
            return r;
        }
    }
}
