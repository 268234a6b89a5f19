/*
 * Clears the four parameter hints of a CommandsTabViewModel by assigning empty strings through its
 * setters, so each change raises its notifications.
 */
namespace ObreRel.Tabs.Code {
    internal class CommandsTabModel {
        private CommandsTabViewModel _tabViewModel;
        public CommandsTabModel(CommandsTabViewModel tabVm) {
            _tabViewModel = tabVm;
        }

        public void ResetCommandParams() {
            _tabViewModel.CommandParam1 = "";
            _tabViewModel.CommandParam2 = "";
            _tabViewModel.CommandParam3 = "";
            _tabViewModel.CommandParam4 = "";
        }


    }
}
