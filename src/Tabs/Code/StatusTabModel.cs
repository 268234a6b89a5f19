/*
 * Keeps a back-reference to the status tab view model and owns a DataTable exposed as
 * ParametersTable. The table is created empty with the model and, since the field is readonly, is
 * never replaced.
 */
using System;
using System.Data;
using System.Threading.Tasks;


namespace ObreRel.Tabs.Code
{
    class StatusTabModel
    {
        private StatusTabViewModel _viewModel;
        private readonly DataTable _parametersTable = new DataTable();

        public StatusTabModel(StatusTabViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public DataTable ParametersTable => _parametersTable;

        public async Task RetrieveInfoFromDevice()
        {

        }
        private void ProcessResponse(string response)
        {
            // Handle response data here
            Console.WriteLine("✅ Device Response:\n" + response);
        }
    }
}
