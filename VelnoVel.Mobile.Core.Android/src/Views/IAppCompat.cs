using AndroidX.AppCompat.App;

namespace VelnoVel.Mobile.Core.Views
{
    /// <summary>
    /// Интерфейс для работы с AppCompat
    /// </summary>
    public interface IAppCompat
    {
        /// <summary>
        /// Свойство, возвращающее AppCompatDelegate
        /// </summary>
        AppCompatDelegate Delegate { get; }

        /// <summary>
        /// Свойство, возвращающее SupportActionBar
        /// </summary>
        ActionBar SupportActionBar { get; }
    }
}
