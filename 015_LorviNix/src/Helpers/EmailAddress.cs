/*
 * Holds one email address with a selection flag; a real change to IsSelected raises
 * PropertyChanged through the base class so bound views update.
 */
namespace LorviNix.Helpers
{
    public class EmailAddress : NotifyHelperBase
    {
        private bool _isSelected;

        public string Email { get; set; }
        public bool IsSelected
        {
            get { return _isSelected; }

            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    this.RaisePropertyChanged("IsSelected");
                }
            }
        }
    }
}
