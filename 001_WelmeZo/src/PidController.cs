/*
 * A PID controller: the caller sets SetPoint and feeds measurements through ProcessVariable, then
 * reads ControlVariable. Each read uses the time elapsed since the previous read.
 */
using System.Diagnostics;

namespace WelmeZo
{
    public sealed class PidController
    {
        #region - Fields

        #region -- Private

        private float processVariable;
        /// <summary>
        /// The stopwatch is not started in the constructor, so the first read sees zero elapsed
        /// time. That read adds nothing to the integral and no derivative term.
        /// </summary>
        private Stopwatch stopwatch;

        #endregion

        #endregion

        #region - Constructors

        public PidController(float GainProportional, float GainIntegral,
            float GainDerivative, float OutputMax, float OutputMin)
        {
            this.GainDerivative = GainDerivative;
            this.GainIntegral = GainIntegral;
            this.GainProportional = GainProportional;
            this.OutputMax = OutputMax;
            this.OutputMin = OutputMin;
            this.stopwatch = new Stopwatch();
        }

        #endregion

        #region - Methods

        #region -- Public

        /// <summary>
        /// A fresh, unstarted stopwatch makes the next read behave like the first one.
        /// </summary>
        public void reset()
        {
            this.stopwatch = new Stopwatch();
            this.IntegralTerm = 0f;
        }

        #endregion

        #endregion

        #region - Properties

        #region -- Public

        public float ControlVariable
        {
            get
            {
                float result;

                this.stopwatch.Stop();
                // Elapsed milliseconds are divided by 33.3333, so a 100 ms gap gives timeDelta ≈
                // 3.
                float timeDelta = (float)this.stopwatch.ElapsedMilliseconds / 33.3333f;

                this.stopwatch.Reset();
                float error = this.SetPoint - this.ProcessVariable;
                this.IntegralTerm += this.GainIntegral * error * timeDelta;

                // The integral is clamped to the output range so it cannot wind up beyond what the
                // output can use.
                if (this.IntegralTerm > this.OutputMax)
                {
                    this.IntegralTerm = this.OutputMax;
                }
                if (this.IntegralTerm < this.OutputMin)
                {
                    this.IntegralTerm = this.OutputMin;
                }
                // The derivative is taken on the measurement, not on the error, and its term is
                // subtracted. A change of SetPoint therefore causes no derivative kick.
                float processVariableDerivative = timeDelta > 0f
                    ? (this.processVariable - this.ProcessVariableLast) / timeDelta
                    : 0f;
                result = this.GainProportional * error + this.IntegralTerm - this.GainDerivative * processVariableDerivative;
                
                if (result > this.OutputMax)
                {
                    result = this.OutputMax;
                }
                if (result < this.OutputMin)
                {
                    result = this.OutputMin;
                }

                this.stopwatch.Restart();

                return result;
            }
        }

        public float GainDerivative { get; set; }

        public float GainIntegral { get; set; }

        public float GainProportional { get; set; }

        public float OutputMax { get; set; }

        public float OutputMin { get; set; }

        #endregion

        #region -- State

        public float IntegralTerm { get; private set; }

        /// <summary>
        /// Each assignment moves the old value into ProcessVariableLast, so the derivative compares
        /// the last two values that were set.
        /// </summary>
        public float ProcessVariable { get { return this.processVariable; } set { this.ProcessVariableLast = this.processVariable; this.processVariable = value; } }

        public float ProcessVariableLast { get; private set; }

        public float SetPoint { get; set; }


        #endregion

        #endregion
    }
}
