/*
 * Carries two flags: whether a project should close and whether it should be saved; the
 * parameterless form means close without saving.
 */
namespace Soltenor.Presentation.Projects
{
    public class ProjectClosedInfo
    {
        public bool ShouldClose { get; set; }

        public bool ShouldSave { get; set; }

        public ProjectClosedInfo(bool shouldClose, bool shouldSave)
        {
            ShouldClose = shouldClose;
            ShouldSave = shouldSave;
        }

        public ProjectClosedInfo()
        {
            ShouldClose = true;
            ShouldSave = false;
        }
    }
}
