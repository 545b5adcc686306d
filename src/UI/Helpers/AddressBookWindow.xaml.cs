/*
 * Code-behind for a WPF window with a name search box and several buttons. The constructor loads
 * the XAML layout. Of the handlers, only the clear button changes state, by emptying the search
 * text.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace PurchaseManager.UI.Helpers;

public partial class AddressBookWindow : Window
{
    public AddressBookWindow()
    {
        // InitializeComponent builds the XAML element tree and sets named fields such as
        // SearchNameTb, so it must run before any handler uses them.
        InitializeComponent();
    }

    private void Window_ContentRendered(object sender, EventArgs e)
    {
    }

    private void ClearNameBtn_Click(object sender, RoutedEventArgs e)
    {
        SearchNameTb.Text = string.Empty;
    }

    private void SearchNameTb_KeyDown(object sender, KeyEventArgs e)
    {
        // Key.Return and Key.Enter are the same WPF enum value, so this matches the main Enter
        // key.
        if (e.Key == Key.Return)
        {
        }
    }

    private void MoveAllToInactiveBtn_Click(object sender, RoutedEventArgs e)
    {
    }

    private void MoveToInactiveBtn_Click(object sender, RoutedEventArgs e)
    {
    }

    private void MoveToActiveBtn_Click(object sender, RoutedEventArgs e)
    {
    }

    private void SubmitBtn_Click(object sender, RoutedEventArgs e)
    {
    }
}
