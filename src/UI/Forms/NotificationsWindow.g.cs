#pragma warning disable 1591

namespace PurchaseManager.UI.Forms {
    
    
    /// <summary>
    /// NotificationsWindow
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class NotificationsWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        
        #line 15 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal PurchaseManager.DataStructures.SliderSwitch NS_OF_Notification;
        
        #line default
        #line hidden
        
        
        #line 35 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal PurchaseManager.DataStructures.SliderSwitch NS_DR_Notification;
        
        #line default
        #line hidden
        
        
        #line 48 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal PurchaseManager.DataStructures.SliderSwitch NS_OP_Notification;
        
        #line default
        #line hidden
        
        
        #line 88 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal PurchaseManager.DataStructures.SliderSwitch NS_ENG_Notification;
        
        #line default
        #line hidden
        
        
        #line 114 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal PurchaseManager.DataStructures.SliderSwitch NS_PNG_Notification;
        
        #line default
        #line hidden
        
        
        #line 128 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal PurchaseManager.DataStructures.SliderSwitch NS_ACT_Notification;
        
        #line default
        #line hidden
        
        
        #line 141 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal PurchaseManager.DataStructures.SliderSwitch NS_SHP_Notification;
        
        #line default
        #line hidden
        
        
        #line 168 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox DR_RecipientNameTb;
        
        #line default
        #line hidden
        
        
        #line 197 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox DR_RecipientTb;
        
        #line default
        #line hidden
        
        
        #line 211 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox OF_RecipientNameTb;
        
        #line default
        #line hidden
        
        
        #line 241 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox OF_RecipientTb;
        
        #line default
        #line hidden
        
        
        #line 255 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox OP_RecipientName1Tb;
        
        #line default
        #line hidden
        
        
        #line 285 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox OP_Recipient1Tb;
        
        #line default
        #line hidden
        
        
        #line 299 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox OP_RecipientName2Tb;
        
        #line default
        #line hidden
        
        
        #line 329 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox OP_Recipient2Tb;
        
        #line default
        #line hidden
        
        
        #line 343 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox OP_RecipientName3Tb;
        
        #line default
        #line hidden
        
        
        #line 373 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox OP_Recipient3Tb;
        
        #line default
        #line hidden
        
        
        #line 387 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox ENG_RecipientName1Tb;
        
        #line default
        #line hidden
        
        
        #line 417 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox ENG_Recipient1Tb;
        
        #line default
        #line hidden
        
        
        #line 431 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox ENG_RecipientName2Tb;
        
        #line default
        #line hidden
        
        
        #line 461 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox ENG_Recipient2Tb;
        
        #line default
        #line hidden
        
        
        #line 477 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox PNG_RecipientNameTb;
        
        #line default
        #line hidden
        
        
        #line 507 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox PNG_RecipientTb;
        
        #line default
        #line hidden
        
        
        #line 521 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox ACT_RecipientNameTb;
        
        #line default
        #line hidden
        
        
        #line 551 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox ACT_RecipientTb;
        
        #line default
        #line hidden
        
        
        #line 565 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox SHP_RecipientName1Tb;
        
        #line default
        #line hidden
        
        
        #line 595 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox SHP_Recipient1Tb;
        
        #line default
        #line hidden
        
        
        #line 609 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox SHP_RecipientName2Tb;
        
        #line default
        #line hidden
        
        
        #line 639 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox SHP_Recipient2Tb;
        
        #line default
        #line hidden
        
        
        #line 654 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal PurchaseManager.DataStructures.SliderSwitch NS_DEV_Notification;
        
        #line default
        #line hidden
        
        
        #line 672 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal PurchaseManager.DataStructures.SliderSwitch NS_FR_Notification;
        
        #line default
        #line hidden
        
        
        #line 710 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal PurchaseManager.DataStructures.SliderSwitch NS_CJ_Notification;
        
        #line default
        #line hidden
        
        
        #line 724 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox DEV_RecipientNameTb;
        
        #line default
        #line hidden
        
        
        #line 755 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox DEV_RecipientTb;
        
        #line default
        #line hidden
        
        
        #line 769 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox FR_RecipientNameTb;
        
        #line default
        #line hidden
        
        
        #line 799 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox FR_RecipientTb;
        
        #line default
        #line hidden
        
        
        #line 813 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox CJ_RecipientName1Tb;
        
        #line default
        #line hidden
        
        
        #line 843 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox CJ_Recipient1Tb;
        
        #line default
        #line hidden
        
        
        #line 857 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox CJ_RecipientName2Tb;
        
        #line default
        #line hidden
        
        
        #line 887 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.TextBox CJ_Recipient2Tb;
        
        #line default
        #line hidden
        
        
        #line 901 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
        internal System.Windows.Controls.Button SaveAndExitBtn;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/PurchaseManager;component/ui/forms/notificationswindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 13 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
            ((PurchaseManager.UI.Forms.NotificationsWindow)(target)).Closing += new System.ComponentModel.CancelEventHandler(this.Window_Closing);
            
            #line default
            #line hidden
            
            #line 14 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
            ((PurchaseManager.UI.Forms.NotificationsWindow)(target)).ContentRendered += new System.EventHandler(this.Window_ContentRendered);
            
            #line default
            #line hidden
            return;
            case 2:
            this.NS_OF_Notification = ((PurchaseManager.DataStructures.SliderSwitch)(target));
            return;
            case 3:
            this.NS_DR_Notification = ((PurchaseManager.DataStructures.SliderSwitch)(target));
            return;
            case 4:
            this.NS_OP_Notification = ((PurchaseManager.DataStructures.SliderSwitch)(target));
            return;
            case 5:
            this.NS_ENG_Notification = ((PurchaseManager.DataStructures.SliderSwitch)(target));
            return;
            case 6:
            this.NS_PNG_Notification = ((PurchaseManager.DataStructures.SliderSwitch)(target));
            return;
            case 7:
            this.NS_ACT_Notification = ((PurchaseManager.DataStructures.SliderSwitch)(target));
            return;
            case 8:
            this.NS_SHP_Notification = ((PurchaseManager.DataStructures.SliderSwitch)(target));
            return;
            case 9:
            this.DR_RecipientNameTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 10:
            this.DR_RecipientTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 11:
            this.OF_RecipientNameTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 12:
            this.OF_RecipientTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 13:
            this.OP_RecipientName1Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 14:
            this.OP_Recipient1Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 15:
            this.OP_RecipientName2Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 16:
            this.OP_Recipient2Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 17:
            this.OP_RecipientName3Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 18:
            this.OP_Recipient3Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 19:
            this.ENG_RecipientName1Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 20:
            this.ENG_Recipient1Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 21:
            this.ENG_RecipientName2Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 22:
            this.ENG_Recipient2Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 23:
            this.PNG_RecipientNameTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 24:
            this.PNG_RecipientTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 25:
            this.ACT_RecipientNameTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 26:
            this.ACT_RecipientTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 27:
            this.SHP_RecipientName1Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 28:
            this.SHP_Recipient1Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 29:
            this.SHP_RecipientName2Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 30:
            this.SHP_Recipient2Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 31:
            this.NS_DEV_Notification = ((PurchaseManager.DataStructures.SliderSwitch)(target));
            return;
            case 32:
            this.NS_FR_Notification = ((PurchaseManager.DataStructures.SliderSwitch)(target));
            return;
            case 33:
            this.NS_CJ_Notification = ((PurchaseManager.DataStructures.SliderSwitch)(target));
            return;
            case 34:
            this.DEV_RecipientNameTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 35:
            this.DEV_RecipientTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 36:
            this.FR_RecipientNameTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 37:
            this.FR_RecipientTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 38:
            this.CJ_RecipientName1Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 39:
            this.CJ_Recipient1Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 40:
            this.CJ_RecipientName2Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 41:
            this.CJ_Recipient2Tb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 42:
            this.SaveAndExitBtn = ((System.Windows.Controls.Button)(target));
            
            #line 901 "..\..\..\..\ui\forms\NotificationsWindow.xaml"
            this.SaveAndExitBtn.Click += new System.Windows.RoutedEventHandler(this.SaveAndExitBtn_Click);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
