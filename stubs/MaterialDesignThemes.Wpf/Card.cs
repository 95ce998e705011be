// Stand-in for MaterialDesignThemes.Wpf.Card (MaterialDesignThemes package): a panel that shows
// its content; it keeps the ContentControl look.
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf;

public class Card : ContentControl
{
}
