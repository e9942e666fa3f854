/*
 * Base for per-sample envelope generators; each holds a time step and is restarted through Start.
 */
namespace Zalvatia.Native.PluginBase.Envelopes
{
    public abstract class Envelope
    {
        protected Envelope(double dt)
        {
            _dt = dt;
        }

        protected double _dt = 2.08333333333333E-05;

        public abstract void Start();
        public abstract double Sample();
    }
}
