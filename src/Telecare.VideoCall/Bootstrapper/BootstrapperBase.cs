/*
 * Run calls the virtual RegisterIoc hook, empty unless a subclass overrides it.
 */
namespace Telecare.VideoCall.Bootstrapper
{
    public class BootstrapperBase
    {
        public void Run()
        {
            RegisterIoc();           
        }

        public virtual void RegisterIoc() { }
    }
}
