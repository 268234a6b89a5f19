/*
 * Holds one display string for an info dialog: SetMessage replaces TextMessage, which starts as
 * "Some text". The paired model only keeps a reference back to the view model.
 */
namespace ObreRel.Dialogs.Code
{
    class InfoContainerModel
    {
        InfoContainerViewModel? _iwvm;
        public InfoContainerModel(InfoContainerViewModel iwvm)
        {
            _iwvm = iwvm;
        }
    }
    public class InfoContainerViewModel : ViewModelBase
    {
        InfoContainerModel? _model;
        public InfoContainerViewModel()
        {
            _model = new InfoContainerModel(this);
        }

        private string _textMessage = "Some text";
        public string TextMessage
        {
            get { return _textMessage; }
            set { SetProperty(ref _textMessage, value); }
        }

        public void SetMessage(string message) 
        { 
            TextMessage = message; 
        }
    }
}
