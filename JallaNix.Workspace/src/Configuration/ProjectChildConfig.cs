/*
 * Config objects that can be reordered: SetOrdinal sets the position that
 * BaseConfigObject.CompareTo sorts by.
 */
namespace JallaNix.Workspace.Configuration
{
    public abstract class ProjectChildConfig : BaseConfigObject
    {

        public ProjectChildConfig(string id, ConfigurationType type)
            : base(id, type)
        {
        }

        public void SetOrdinal(int ord)
        {
            OrdinalPosition = ord;
        }
    }
}
