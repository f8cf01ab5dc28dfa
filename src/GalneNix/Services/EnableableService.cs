/*
 * Base for services that can be switched off and on, with the state kept in IsDisabled.
 */
namespace GalneNix.Services
{
	public abstract class EnableableService
    {
        public bool IsDisabled { get; protected set; }

        public virtual void Disable()
        {
            IsDisabled = true;
        }

        public virtual void Enable()
        {
            IsDisabled = false;
        }
    }
}
