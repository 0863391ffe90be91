/*
 * A CallMethodResource whose only shown difference is that it reports "function" as its resource
 * section.
 */
namespace WelriVio.Services.Comm.TouchApps
{
    internal class FunctionResource : CallMethodResource
    {
        protected override string ResourceSection
        {
            get { return "function"; }
        }

        public FunctionResource()
        {
        }
    }
}
