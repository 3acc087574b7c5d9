/*
 * Builds the department-choice step of the help flow and decides where a choice leads. The
 * constructor creates a fixed list of five real departments and one unknown entry, all sharing one
 * command that passes the chosen entry to SendMailToEcsWorkflow. A real department raises
 * Navigated with a contact-support step made by the factory. The unknown entry opens contacts and
 * requests the dialog close. Navigation is only signalled through Navigated; the listener switches
 * the displayed step.
 */
using System;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Common;
using BrariVan.Scaffolding;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen;

[ManualRegistration]
internal class SelectDepartmentStep : NotifyPropertyChanged, ISelectDepartmentStep
{
    private static readonly ILog Log = LogManager.GetLogger<SelectDepartmentStep>();
    
    private readonly INortenoHelpFactory _nortenoHelpFactory;
    private readonly Action _openContacts;
    private readonly ICloseRequestHandlerHolder _closeRequestHandler;

    /// <summary>
    /// Starts with an empty delegate, so raising Navigated never fails for lack of a subscriber.
    /// </summary>
    public event Action<INortenoHelpStep> Navigated = delegate {};
    
    public SelectDepartmentStep(INortenoHelpStep previousStep, Action openContacts, INortenoHelpFactory nortenoHelpFactory,
        ICloseRequestHandlerHolder closeRequestHandler)
    {
        _openContacts = openContacts;
        _nortenoHelpFactory = nortenoHelpFactory;
        _closeRequestHandler = closeRequestHandler;
        
        // Every entry shares this one command instance; its parameter is the entry itself, which
        // SendMailToEcsWorkflow uses to tell the cases apart.
        var commandSelectDepartment = new ActionCommand<IDepartment>(SendMailToEcsWorkflow);
        Departments = new IDepartment[]
        {
            new DepartmentVm
            {
                Name = "Autobahn FX/Autobahn Eye",
                Apps = new [] { "Autobahn FX", "FX Spot & Outrights", "FX Order Blotter", "FX Trade Blotter", "FX Bulk Trade Execution", "Trade Entry", "Autobahn Eye", "Others..." },
                DepartmentSelectedCommand = commandSelectDepartment,
                SupportEmail = "desk.one@support.example",
                RowIndex = 0,
                ColumnIndex = 0
            },

            new DepartmentVm
            {
                Name = "Click to Confirm/Cash Flow Confirmation/GreenDocs/TradeMatch",
                Apps = new [] { "Click to Confirm", "Cash Flow Confirmation", "Cash Flow Confirmation 2.0", "Greendocs" },
                DepartmentSelectedCommand = commandSelectDepartment,
                SupportEmail = "desk.two@support.example",
                RowIndex = 1,
                ColumnIndex = 0
            },

            new DepartmentVm
            {
                Name = "Autobahn FI/dbAXL/TradeFinder",
                Apps = new [] { "Autobahn Trade Finance", "TradeFinder", "dbAXL" },
                DepartmentSelectedCommand = commandSelectDepartment,
                SupportEmail = "desk.three@support.example",
                RowIndex = 2,
                ColumnIndex = 0
            },

            new DepartmentVm
            {
                Name = "Autobahn FO",
                Apps = new [] { "Autobahn Futures & Options" },
                DepartmentSelectedCommand = commandSelectDepartment,
                SupportEmail = "desk.four@support.example",
                RowIndex = 0,
                ColumnIndex = 1
            },

            new DepartmentVm
            {
                Name = "Autoblotter Lite",
                Apps = new [] { "Autoblotter Lite" },
                DepartmentSelectedCommand = commandSelectDepartment,
                SupportEmail = "desk.five@support.example",
                RowIndex = 1,
                ColumnIndex = 1
            },
            
            new UnknownDepartmentVm { DepartmentSelectedCommand = commandSelectDepartment, RowIndex = 2, ColumnIndex = 2 }
        };
        
        // Going back hands the constructor's previousStep to the listener, so this step keeps no
        // history of its own.
        GoBackCommand = new DelegateCommand(() => { Navigated(previousStep); });
        OnPropertyChanged(() => Departments);
    }
    
    private void SendMailToEcsWorkflow(IDepartment department)
    {
        // Type tests, checked in order, choose the path: an unknown entry, a real entry, or
        // anything else, which is only logged.
        if (department is IUnknownDepartment)
        {
            Log.Info("Unknown department contacts selected.");

            // Contacts open before the close request. Close is a delegate on the holder that may
            // be unset, so it is checked before being invoked.
            _openContacts();
            if (_closeRequestHandler.Close != null)
                _closeRequestHandler.Close();
        }
        else if (department is IRealDepartment realDepartment)
        {
            // Passing this as the previous step lets the contact-support step navigate back to
            // this list.
            Navigated(_nortenoHelpFactory.CreateContactSupportStep(realDepartment, this, _closeRequestHandler));
        }
        else
        {
            Log.Warn("Not supported department selected.");
        }
    }

    public ICommand GoBackCommand { get; }
    public System.Collections.Generic.IEnumerable<IDepartment> Departments { get; }
}

/// <summary>
/// Data for one real department: display name, listed apps, support address, the selection command,
/// and its row and column indexes.
/// </summary>
public class DepartmentVm : IRealDepartment
{
    public string Name { get; set; }
    public System.Collections.Generic.IEnumerable<string> Apps { get; set; }
    public string SupportEmail { get; set; }
    public ICommand DepartmentSelectedCommand { get; set; }
    public int RowIndex { get; set; }
    public int ColumnIndex { get; set; }
}

/// <summary>
/// Entry with no name, apps or address, only the command and its indexes; selecting it takes the
/// contacts path in SendMailToEcsWorkflow.
/// </summary>
public sealed class UnknownDepartmentVm : IUnknownDepartment
{
    public ICommand DepartmentSelectedCommand { get; set; }
    public int RowIndex { get; set; }
    public int ColumnIndex { get; set; }
}
