using DalviRia;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartAsksConsentThenRunsTheProceduresToTheFirstScreen()
        {
            using (Game game = new Game(consent: false))
            {
                Assert.Contains("Privacy policy", game.Run("wait 1", "show sdk"));
                Assert.Null(GameEntry.Procedure.CurrentProcedure);
                string log = game.Run("click confirm", "wait 3");
                Assert.Contains("Check version failure.", log);
                Assert.IsType<ProcedureMain>(GameEntry.Procedure.CurrentProcedure);
            }
        }
    }
}
