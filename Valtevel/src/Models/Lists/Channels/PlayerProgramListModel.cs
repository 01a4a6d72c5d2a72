using Valtevel.Models.Media;

namespace Valtevel.Models.Lists.Channels
{
    /// <summary>
    /// A programme row of the player's list; the player sets its marks and progress itself.
    /// </summary>
    public class PlayerProgramListModel : ProgramListModel
    {
        public PlayerProgramListModel(ProgramModel program)
            : base(program)
        {
        }
    }
}
