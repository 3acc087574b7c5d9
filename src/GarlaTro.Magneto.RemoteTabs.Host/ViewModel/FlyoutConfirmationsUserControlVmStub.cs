/*
 * Supplies a confirmations flyout model filled with fixed values.
 * FlyoutConfirmationsUserControlVmStub creates one FlyoutConfirmationsVmStub in its constructor
 * and exposes it as FlyoutContent. That object builds four AreaBeforeCloseResult entries, a header
 * text and a command in its own constructor. Every property has a private setter and nothing
 * reassigns them afterwards, so bindings always see the same values and no change notification is
 * raised. SetHandle and the command do no work, so using this model affects no window.
 */
using System.Collections.Generic;
using BrariVan.Common;
using System.Windows.Input;
using GarlaTro.Magneto.RemoteTabs.Host.Model;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.WinAPI;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    /// <summary>
    /// Wraps the flyout model under FlyoutContent, typed as the interface, so the property can hold
    /// any IFlyoutConfirmationsVm.
    /// </summary>
    public class FlyoutConfirmationsUserControlVmStub
    {
        public IFlyoutConfirmationsVm FlyoutContent { get; private set; }

        public FlyoutConfirmationsUserControlVmStub()
        {
            // The model is created here, so each wrapper instance gets its own model and
            // FlyoutContent is never null after construction.
            FlyoutContent = new FlyoutConfirmationsVmStub();
        }
    }

    /// <summary>
    /// Implements both the confirmations interface and IFlyoutContent on top of NotificationModel.
    /// No property here raises a notification, since none changes after the constructor.
    /// </summary>
    public class FlyoutConfirmationsVmStub : NotificationModel, IFlyoutConfirmationsVm, IFlyoutContent
    {
        /// <summary>
        /// The icon strings are passed unchanged as OnBeforeCloseWarningDto.Icon; only the second
        /// entry uses this one.
        /// </summary>
        private const string FlaskIcon = @"iVBORw0KGgoAAAANSUhEUgAAACAAAAAgCAYAAABzenr0AAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAAA2ZpVFh0WE1MOmNvbS5hZG9iZS54bXAAAAAAADw/eHBhY2tldCBiZWdpbj0i77u/IiBpZD0iVzVNME1wQ2VoaUh6cmVTek5UY3prYzlkIj8+IDx4OnhtcG1ldGEgeG1sbnM6eD0iYWRvYmU6bnM6bWV0YS8iIHg6eG1wdGs9IkFkb2JlIFhNUCBDb3JlIDUuMy1jMDExIDY2LjE0NTY2MSwgMjAxMi8wMi8wNi0xNDo1NjoyNyAgICAgICAgIj4gPHJkZjpSREYgeG1sbnM6cmRmPSJodHRwOi8vd3d3LnczLm9yZy8xOTk5LzAyLzIyLXJkZi1zeW50YXgtbnMjIj4gPHJkZjpEZXNjcmlwdGlvbiByZGY6YWJvdXQ9IiIgeG1sbnM6eG1wTU09Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC9tbS8iIHhtbG5zOnN0UmVmPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvc1R5cGUvUmVzb3VyY2VSZWYjIiB4bWxuczp4bXA9Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC8iIHhtcE1NOk9yaWdpbmFsRG9jdW1lbnRJRD0ieG1wLmRpZDo3RTlERDI3MUJCRDZFNDExODQ5Qzk1Mzk5MkY2OUNDNyIgeG1wTU06RG9jdW1lbnRJRD0ieG1wLmRpZDoxQzgzQjIzNzc3MzMxMUU1QTQ1RUExQkQyNDY3OTAxRiIgeG1wTU06SW5zdGFuY2VJRD0ieG1wLmlpZDoxQzgzQjIzNjc3MzMxMUU1QTQ1RUExQkQyNDY3OTAxRiIgeG1wOkNyZWF0b3JUb29sPSJBZG9iZSBQaG90b3Nob3AgQ1M2IChXaW5kb3dzKSI+IDx4bXBNTTpEZXJpdmVkRnJvbSBzdFJlZjppbnN0YW5jZUlEPSJ4bXAuaWlkOjdGQzkxQ0MxQkJFQ0U0MTE4MjA2ODc4MkMyOTUxMkRDIiBzdFJlZjpkb2N1bWVudElEPSJ4bXAuZGlkOjdFOUREMjcxQkJENkU0MTE4NDlDOTUzOTkyRjY5Q0M3Ii8+IDwvcmRmOkRlc2NyaXB0aW9uPiA8L3JkZjpSREY+IDwveDp4bXBtZXRhPiA8P3hwYWNrZXQgZW5kPSJyIj8+hvNN5wAABT9JREFUeNq8V21sFEUYfmZ2726v6Qe0FPmwpSBITUSRz1BaFUPKlwJalCCYSIrRqD/0B4l/+GmiGBNiDImBqIkxRUwVTINEE0RQ5KPExjQgGoqxNPYK7d319trt3d6OM7PX6+3d7vX6Q9/cZPdmZ+Z5532fed93SHP76xpTcERRlG0gpAxCGIqX3LFs8smMMd00zRN90YF9qm4Zh/2Kb49CVPwf4EIIIaX9Y+E9obFwvwpKWhKWCfCfpgT+c3AhvfoAemMhgKJVBUG56EykTLmophZW4uUHtmP7fY+5fmu70oHDl75AcGYFlAC3KCkAbst0NXs3GUuoU7BEthFSDEY4jqRuQKsqg1ZdBkKJF7gUmmtKoYRhjnma/aNrJ+RrMpmEruu4eLlTtlgshvdPHeVKWLDSisRu3UEiMuIJLkR1w3G1RI6iPp8PqqrKp1Ami2AgCpFPiyszMjCMv/v7EAroIJqaxxvVy5wOJZgnm+H3+6UioqU7IZ2ftvzASBihkSH7UwnnfKXGtacZ0tJCPpXuSI5NynZKKYLBYF5/NricOmIi1afDGhwFLObtgmyzJ1i2JRhKVM11aCqVQolfg5FKuIJnhAOzaAIpPQlaEShgAZZrCUO+P3HvCscw4QIhkWgUzUua5PsdL/Bs63GiWkOGhwIuQWb8dGypa3B8KgnaFgmHo9ixchMHjyCkD+W7yiNQ0alEuPrpdagrn+P4PO77UcNAXeVc1MyYbfvXKi5K0qmEV7cIGAxOcEJYYV/js/Y82SYP0bRY8IpAKdbNXZ6vgKZljpzgQcuyDXKsiIqwrEmjJy02sWya1wCeNeV792APXjnzDk72nLOPYEDLnATTMLFr5Rb+x8octcIKFJXVCLbPfzTz79CvbThx80fsP/9BvhsiEbSu3SE3xaypuMADXPQsn1mPmrJ7Mn3P3b8eC6fV4KUHtzmIKESPx7Goeh4aFizNJ6OLqJOBC3l6gZN8zbWrZZs4ikHHpHDEJuOFni5bCUpcU7MYq04GXqVVoGnOUjx/+gDO9HZ67sT8J56Z1FS7DMdeOIj97QcxaAyDiPUJcQWghcCFPDW/EX3xOzh7+6onuI+qUPxK5v+F213oHerH7lVb025gngC0EDjlWm/j5Pvs+im+hjuZpgXK8Nvuz3Fk44GJKMuP36dXT6KVu4EnZicZWQES5kKsmbUElVo52m5857n7JA/RffG7GLRijv727u9RM30WHl+0aoKMrAAJ3fb3ZF0jOm79xP0YdfTPKqmCnhzhbRRx3tZ/9ZodeLJE5IRvrp/F3rUt+OGPSzL5SB4Q55ZpoUpcHL9v//olr/+NR3bhmYXrnJFCyad5x+/nsG7xajsFWyyH7Ol6wAs8bMSgECp3mitv/fyhS0GQv1JkNIaAyks3KDAFEVi+vakXeHhsGJdD13j6XVtURWzpiby+LfVNuHizS4ZrlSiuzla9wIW83fkJvt78LuKmgaPdJ2VVy3IWYCavgnl1I8otO2hzjpRV48UVW7FzyQZsPNQqO/nVj5fojBdXztBI1ny5j7mBj8viabV486GdaJj9MGaWVhZljYHhQZz/8wreO/0xboR6bH6olD8p9xRPWLxNKHC8NcrZWe4GnomSgkTcx4xnOmvQgBVPFHdlI+kqWbFL9fFomLLSSliIqXzh9oip7/UEtyOSvVaJT9b2NJFC6i6vbBNmgWqKOJXIOiQKVWRcMKl1TCndvOB0NKHP4HMX8UGaa3Ji44sQedUiPgUKr2iJuP8lrIn7AHVpxCURMeicE8dVv/rqvwIMADLLkhNHrOB8AAAAAElFTkSuQmCC";

        /// <summary>
        /// Used by the first and fourth entries, so those two warnings share one icon string.
        /// </summary>
        private const string FxSlwIcon = @"iVBORw0KGgoAAAANSUhEUgAAACAAAAAgCAYAAABzenr0AAAACXBIWXMAAAsSAAALEgHS3X78AAACJUlEQVRYhe1XOUgDURAdg4LBA7VQMYWCKRQMiGAVNNoYOwNa2Hlgp4WYQsGUFlrYiZV4VKaIkM6jy9UoiBDBJoIpFGMRwYMICspbkrD/WhMJbpPXLH92Zt/782dmdyuGlo4biChIRC76X4SIyGMxiZyynEGLSeR5ERYTyTWUBZQFVMqMK5MOcvfbCn7Ihj9OJxf3gn2030bLkw7GdvvwSnObsfxayACCiiEHFjzd1NpkZWxYw67H+8cXrfvjjI0RYLfVC0GFoKa6ktZm+hhPrGHXY/80QYn7F7UApJ4PKhSdbXU07bZr3rhirUfs+okC4TvhaQwbHzTsPVHS11qryO9zMYKnRuzMNQdZ6qUZKAZvmU/y7V4KETw5AD/4l1QAcHWbpqNI0tAH9+GngvLAU88Z7Yrz5Helb6Wt4A31djYJx5fzw30jKAUEwkna8TqFB8vOE8WF7onGUxSIJIVKL1oASObHuqQBslaaGOzQitGdnSHIHjYQvU7RYzpjKEBaA6pWlLUSds5nqaXRqm3gcNWVb00VDJveqA0BnP34QLuhD+rnKpFWFuKfuwBzYG22T7AfnCUEG/zgX1IBsqkJctQILwJ+K9xL6VcBaCEVUHTOnmbBH+SULVQ+Hv6IK0gAghe3z6X0eGHxhYWu8e2xUxFr2PVAHOINBeTIVaNTlnoMG77dsOaHkOwo8GPyLWX6J5S/CcsCIAB/qWYhBAEek0SEiMjzA/sr2ejNDf7/AAAAAElFTkSuQmCC";

        /// <summary>
        /// Used only by the third entry.
        /// </summary>
        private const string TwoTrianglesIcon = @"iVBORw0KGgoAAAANSUhEUgAAACAAAAAgCAYAAABzenr0AAAABGdBTUEAALGPC/xhBQAAACBjSFJNAAB6JgAAgIQAAPoAAACA6AAAdTAAAOpgAAA6mAAAF3CculE8AAAACXBIWXMAABJ0AAASdAHeZh94AAAAGnRFWHRTb2Z0d2FyZQBQYWludC5ORVQgdjMuNS4xMDD0cqEAAAQESURBVFhHvZb5UxN3GMbzN/ir07+jOogEZ5y22nrGtmL1B0dbiwcgENSO01gP1HqNMtAZUoeCB4ijoCBgQKO2QBKEGO6YGBE8AqibhCCYhKfvdyXHkuxu0MjOPAOEbJ7PPu/xjWJrkXmeuqL/Qu7lfm6upC7v50hVKzX6LxQ/nTaV/qq1QF1uBQF8dpEx8iqsWH+8GUt219UwgNcbThkxFxCR5ikZtQxgjAG4SZgNRA4lxTSbxGKYMwAXA+AYwGwgsi8RACleABFzBsAJAOKB2Fnai+qHTlQaXmEX/S4HIWEeG0AKIvNCHw5X2/HufQDudz5ortmQdbGPT2M3/ZwJI2MuDhALgplklPWhzeFC8Gq1cWBQe69YcbDKLoCIw1waQABBY8Pi1uoHMRWyB7qfe5Be0oNa8wieDHv5JLIv9fEjHRy16W5nZrEU3QPBhoxszF+KLdhXacWLtxMh+wlfAEduPMEf123wTvr5168aqS/KeuM1l0+AT4G09lgrqk0vI54dqHs0gm3nu2EecIded437eCBV/n9QZvJzLif5BL7/04C8f7owPv2UzI0lwWqv1Q8JoNgfTR2vkLSjBsqsW3Lm8gmk0Yb88YQRZgcXMmI98NedQb7ew67JKAB/YArZhUYs3H7z0wHWHG1FYZ1dYHK/ewRpZ9vR2DUaZR58wTbkwtLceqRkyKYgXoIfThiwragDI+7wU3Le9/i5sB25JRZMUhNKXcW1/fgyXTYFcQDVMQMazE6Bh1bnwKojLegcCO8CMQjvhB+b8u8jaWeNVCliA6iOG3Cgohc+f3jqe4c8WJ3fgqJ6YUmkUvi304nkXbVIzRKdhmiAtJNGbDxjgvWFJ/TZPn8Ae0q7sLngIV57ohtPCkJT0oEF4qWIBmCNV3p3QPCZNW0v8e2hZjRZhiXrHuufz0e9WLFPh+QP5/9MCQHYzGedt8BDB03wcnITfCKa8h4EpiIXcfwslXqHWAphAPaFJO2kCW22t4JPPn3jMdZRTzicY/E7zngnm5j0M820G6IaMgzAls6WgnYUU6drdU/xd+NTnLtl59fwxXvPPto8eKPF/obfjspMwW4QlmDDKRNUZMhMmVYebkFOSSfYwZOIq+B6DxYIN6T0WbCe1nCTxYlxmmnWFx+jMTqgeNH9g3Rkq36/g8XhDRkbYCP7jkhpfKO5h+Wau1j2CVq+v4mfgu9+02HV/kZ8pW6I3AvRALw56WsyX6S+jaQEKJnGj50LKVT/VOEoCgHC5nosyruNxXt0CZMyt0F6D3xO8+CDxIDgE3DPhXkIIqc+MgmXgsxHP9Q88bGLlVAZhvAqaPa1fMMluOZy/TMNUaVYcejBPOr0MrrhDYmbQ11Oza6b/z+2w6xJWNurWwAAAABJRU5ErkJggg==";

        public FlyoutConfirmationsVmStub()
        {
            // Array order is the order Confirmations yields: FX SLW, Flask, Flask, then the spot
            // entry. All four use UiKey.Empty as their area id and set Active to true, so no entry
            // is tied to a particular area. The two entries titled Flask differ only by icon and
            // text.
            Confirmations = new[]
            {
                new AreaBeforeCloseResult(UiKey.Empty) { Title="FX SLW", OnBeforeCloseWarningDto = new OnBeforeCloseWarningDto{Icon = FxSlwIcon, Active = true,  Text = "3 fast orders will be canceled."} },
                new AreaBeforeCloseResult(UiKey.Empty) { Title="Flask", OnBeforeCloseWarningDto =new OnBeforeCloseWarningDto{Icon = FlaskIcon, Active = true, Text="Customer creation will be canceled."} },
                new AreaBeforeCloseResult(UiKey.Empty) { Title="Flask", OnBeforeCloseWarningDto = new OnBeforeCloseWarningDto{Icon = TwoTrianglesIcon, Active = true, Text="Please do not close our application. We are not ready for closing."} },
                new AreaBeforeCloseResult(UiKey.Empty) { Title="FX Spot & Outrigh", OnBeforeCloseWarningDto = new OnBeforeCloseWarningDto{Icon = FxSlwIcon, Active = true, Text="3 Fast Orders will be cancelled."} },
            };
            // Set once here and never changed; it is not computed from the entries.
            HeaderText = "Closing Autobahn will affect 1 application:";
            // The action body is empty, so executing the command changes nothing.
            BringToFrontCommand = new DelegateCommand(() => { });
        }
        /// <summary>
        /// Stores nothing: any handle passed, zero included, is dropped, and the command never
        /// needs one.
        /// </summary>
        public void SetHandle(nint handle)
        {
        }
        /// <summary>
        /// Declared as IEnumerable but holds the array built in the constructor; the private setter
        /// keeps it fixed for callers.
        /// </summary>
        public IEnumerable<AreaBeforeCloseResult> Confirmations { get; private set; }
        public string HeaderText { get; private set; }
        public ICommand BringToFrontCommand { get; private set; }
    }
}
