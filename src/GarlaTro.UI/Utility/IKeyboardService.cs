namespace GarlaTro.UI.Utility
{
    using System.Windows.Input;

    /// <summary>
    /// 提供修飾鍵狀態查詢介面的服務。
    /// </summary>
    public interface IKeyboardService
    {
        /// <summary>
        /// 包含目前使用的所有修飾符組合。 此屬性為唯讀。
        /// </summary>
        ModifierKeys Modifiers { get; }
    }
}
