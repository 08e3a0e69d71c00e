// Replacement for the maker's library MelriNo.Forms: enums, delegates and event arguments of the dialog framework.
using System;
using System.ComponentModel;
using MelriNo.Graphic;

namespace MelriNo.Forms
{
    /// <summary>Buttons a dialog footer can hold.</summary>
    public enum FooterButtonEnum
    {
        Ok, Cancel, Yes, No, Save, Transmit, Close, Back, Backward, Refresh,
        ApplicationSpecific, ApplicationSpecific1, ApplicationSpecific2,
        CustomButton1, CustomButton2, CustomButton3, CustomButton4,
        WatchStart, WatchStop, WatchDelete
    }

    /// <summary>Button sets of a message.</summary>
    public enum MessageButtonsEnum
    {
        Ok, OkCancel, YesNo
    }

    /// <summary>Icons of a message.</summary>
    public enum MessageIconEnum
    {
        Information, Question, Warning, Error
    }

    /// <summary>Outcome of a modal dialog or message.</summary>
    public enum MessageResultEnum
    {
        Ok, OK = Ok, Cancel, Yes, No
    }

    /// <summary>Arguments of a cancelable dialog event.</summary>
    public class DialogCancelEventArgs : CancelEventArgs
    {
    }

    /// <summary>Handles DialogClass.Closing.</summary>
    public delegate void DialogCancelEventHandler(DialogClass sender, DialogCancelEventArgs e);

    /// <summary>Handles DialogClass.Closed and TimerTick.</summary>
    public delegate void DialogEventHandler(DialogClass sender, EventArgs e);

    /// <summary>Arguments of a footer button click.</summary>
    public class FooterEventArgs : EventArgs
    {
        public FooterEventArgs(FooterButtonEnum button, DialogClass dialog, bool closeDialog)
        {
            this.Button = button;
            this.Dialog = dialog;
            this.CloseDialog = closeDialog;
        }

        /// <summary>The clicked button.</summary>
        public FooterButtonEnum Button { get; }

        /// <summary>The dialog owning the footer.</summary>
        public DialogClass Dialog { get; }

        /// <summary>Whether the dialog closes after all handlers ran.</summary>
        public bool CloseDialog { get; set; }
    }

    /// <summary>Handles FooterClass.ButtonClick.</summary>
    public delegate void FooterEventHandler(FooterClass sender, FooterEventArgs e);

    /// <summary>Arguments of a page box event.</summary>
    public class PageBoxEventArgs : EventArgs
    {
        public PageBoxEventArgs(PageClass page)
        {
            this.Page = page;
        }

        /// <summary>The page concerned.</summary>
        public PageClass Page { get; }
    }

    /// <summary>Handles PageBoxClass.PageSelected.</summary>
    public delegate void PageBoxEventHandler(PageBoxClass sender, PageBoxEventArgs e);

    /// <summary>Arguments of a page control event.</summary>
    public class PageEventArgs : EventArgs
    {
        public PageEventArgs(string name)
        {
            this.Name = name;
        }

        /// <summary>Name of the control that raised the event.</summary>
        public string Name { get; }
    }

    /// <summary>Handles events of page controls.</summary>
    public delegate void PageEventHandler(PageClass sender, PageEventArgs e);

    /// <summary>Arguments of a page paint event.</summary>
    public class PagePaintEventArgs : PageEventArgs
    {
        public PagePaintEventArgs(string name, CanvasClass canvas) : base(name)
        {
            this.Canvas = canvas;
        }

        /// <summary>Drawing surface sized to the painted control.</summary>
        public CanvasClass Canvas { get; }
    }

    /// <summary>Handles paint events of page controls.</summary>
    public delegate void PagePaintEventHandler(PageClass sender, PagePaintEventArgs e);
}
