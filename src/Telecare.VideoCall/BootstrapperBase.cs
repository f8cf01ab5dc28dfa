/*
 * Run triggers registration through RegisterIoc, which does nothing unless a subclass overrides
 * it.
 */
namespace Telecare.VideoCall
{
    public class BootstrapperBase
    {
        public void Run()
        {
            this.RegisterIoc();
        }

        public virtual void RegisterIoc() { }
    }

}
