using System;
using System.Collections.Generic;

namespace Rapid
{
    /// <summary>
    /// Simple evaluator for the default comparer: it accepts values equal to default(T).
    /// </summary>
    public class EvaluatorDefault<T> : IEvaluator<T>
    {
        public IComparer<T> DefaultComparer;

        public EvaluatorDefault()
        {
            // Comparer<T>.Default uses IComparable<T> when T implements it.
            DefaultComparer = Comparer<T>.Default;
        }

        public bool Evaluate(T value)
        {
            return DefaultComparer.Compare(value, default(T)) == 0;
        }
    }
}
