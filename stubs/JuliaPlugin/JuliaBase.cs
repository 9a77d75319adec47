// Stand-in for the Julia runtime as the Julia-Unity plugin wraps it: values live in this process,
// a handle (wrapped) is their index here, and the names Julia knows are bound by JuliaModelHandler.
using System;
using System.Collections.Generic;

namespace JuliaPlugin
{
    public class JuliaBase
    {
        public static JuliaBase Instance { get; } = new JuliaBase();

        // Handle 0 stands for no value.
        private static readonly List<object> _values = new List<object> { null };
        private readonly Dictionary<string, JuliaValue> _globals = new Dictionary<string, JuliaValue>();
        private bool _running;

        private static JuliaValue Hold(object value)
        {
            _values.Add(value);
            return new JuliaValue { wrapped = (IntPtr)(_values.Count - 1) };
        }

        private static object Element(JuliaValue v, int index) => ((Array)v.Value).GetValue(index - 1);

        // Starts the session; without a Julia installation it fails as the runtime does.
        internal void Start()
        {
            if (_running) return;
            if (!JuliaInstallationManager.FindInstallation()) throw new DllNotFoundException("libjulia: no Julia installation found");
            _running = true;
        }

        internal void Define(string name, Func<object[], object> function) => _globals[name] = Hold(function);

        public JuliaValue EvalString(string code)
        {
            Start();
            if (_globals.TryGetValue(code, out var value)) return value;
            JuliaInstallationManager.ReportError("UndefVarError: `" + code + "` not defined");
            return default;
        }

        // v[i][j] and v[i][j][k], 1-based as in Julia.
        public JuliaValue GetFromDimTwo(JuliaValue v, int i, int j) => Hold(((Array)Element(v, i)).GetValue(j - 1));
        public JuliaValue GetFromDimThree(JuliaValue v, int i, int j, int k) => Hold(((Array)((Array)Element(v, i)).GetValue(j - 1)).GetValue(k - 1));

        // A matrix flattened column by column, as Julia's vec.
        public JuliaValue MatrixToArray(JuliaValue m)
        {
            var matrix = (double[,])m.Value;
            int rows = matrix.GetLength(0), columns = matrix.GetLength(1);
            var vector = new double[rows * columns];
            for (var c = 0; c < columns; c++)
            {
                for (var r = 0; r < rows; r++) vector[c * rows + r] = matrix[r, c];
            }
            return Hold(vector);
        }

        // Ends the session: names are forgotten until the model is loaded again; values already held stay.
        public void Exit()
        {
            _globals.Clear();
            _running = false;
        }

        public struct JuliaValue
        {
            public IntPtr wrapped;
            internal object Value => _values[(int)wrapped];
            public static JuliaValue Wrap(int value) => Hold((long)value);
            public T[] AsArray1D<T>() => (T[])Value;
            public double UnboxFloat64 => (double)Value;
        }

        public struct JuliaFunction
        {
            public IntPtr wrapped;
            public JuliaFunction(IntPtr wrapped) => this.wrapped = wrapped;
            public JuliaValue Invoke(params JuliaValue[] args) =>
                Hold(((Func<object[], object>)_values[(int)wrapped])(Array.ConvertAll(args, a => a.Value)));
        }
    }
}
