using System.ComponentModel;
using System.Windows.Data;
using xLocalization;

namespace synoVio.Views.Auxiliary
{
    /// <summary>
    /// The views' texts: "[uid]" binds a uid to the current language's text, and Language changes
    /// with the language, so that bindings on it are read again.
    /// </summary>
    public class eLocalizedText : INotifyPropertyChanged
    {
        public static eLocalizedText Instance { get; } = new eLocalizedText();

        public event PropertyChangedEventHandler PropertyChanged;

        private eLocalizedText()
        {
            eLocalizationService.GetInstance().OnLanguageUpdate += () =>
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Binding.IndexerName));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Language)));
            };
        }

        public string this[string _uid] => eLocalizationService.GetInstance().GetValueById(_uid);

        public int Language => eLocalizationService.LanguageLCIDStatic;
    }
}
