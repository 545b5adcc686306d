/*
 * Code-behind for a card board window whose constructor builds the layout defined in XAML; its
 * button click handlers leave all state unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace PurchaseManager.UI.Helpers;

public partial class CardBoard : Window
{
    /* ───────── CTOR ───────── */
    public CardBoard()
    {
        // InitializeComponent creates the element tree from the XAML and must run before any code
        // touches named elements.
        InitializeComponent();
    }

    /* ─────────────────── event handlers ─────────────────── */
    private void RefreshCardBoardBtn_Click(object sender, RoutedEventArgs e)
    {
    }

    private void MainMenuBtn_Click(object sender, RoutedEventArgs e)
    {
    }

    private void ManageBoardsBtn_Click(object sender, RoutedEventArgs e)
    {
    }

    private void CardBoardMenuBtn_Click(object sender, RoutedEventArgs e)
    {
    }

    private void AddCardBtn_Click(object sender, RoutedEventArgs e)
    {
    }

    private void TackBtn_Click(object sender, RoutedEventArgs e)
    {
    }
}
