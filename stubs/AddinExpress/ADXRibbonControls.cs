// Stands in for Add-in Express's ribbon components (AddinExpress.MSO.ADXRibbon*): they keep their state and raise their callbacks when the host clicks them.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    /// <summary>Base of every ribbon component; the designer puts each one in the module's container.</summary>
    public class ADXRibbonCustomControl : Component
    {
        public ADXRibbonCustomControl()
        {
        }

        public ADXRibbonCustomControl(IContainer container)
        {
            if (container != null)
                container.Add(this);
        }

        public string Id { get; set; }
        public string Caption { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public ADXRibbons Ribbons { get; set; }
        public Color ImageTransparentColor { get; set; }

        public ADXRibbonBox AsRibbonBox { get { return this as ADXRibbonBox; } }
        public ADXRibbonSplitButton AsRibbonSplitButton { get { return this as ADXRibbonSplitButton; } }
        public ADXRibbonButton AsRibbonButton { get { return this as ADXRibbonButton; } }
        public ADXRibbonMenu AsRibbonMenu { get { return this as ADXRibbonMenu; } }

        /// <summary>The IRibbonControl handed to callbacks raised for this control.</summary>
        protected IRibbonControl RibbonControl
        {
            get { return new ADXRibbonControlCallbackInfo(Id); }
        }

        /// <summary>Runs a callback the way the module runs its event handlers: an exception goes to the module's OnError.</summary>
        protected void RaiseCallback(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception ex)
            {
                if (ADXAddinModule.CurrentInstance == null || !ADXAddinModule.CurrentInstance.RaiseError(ex))
                    throw;
            }
        }
    }

    internal class ADXRibbonControlCallbackInfo : IRibbonControl
    {
        public ADXRibbonControlCallbackInfo(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }

        public object Context
        {
            // In this stub Context gives the module's HostApplication, the Excel Application
            // object, or null when no module exists. In Office, a ribbon callback's
            // IRibbonControl.Context gives the window that holds the ribbon.
            get { return ADXAddinModule.CurrentInstance != null ? ADXAddinModule.CurrentInstance.HostApplication : null; }
        }

        public string Tag { get { return ""; } }
    }

    /// <summary>Child controls of a tab, group, box, split button or menu, in the order added.</summary>
    public class ADXRibbonControls : Collection<ADXRibbonCustomControl>
    {
    }

    /// <summary>Items of a drop-down, in the order added.</summary>
    public class ADXRibbonItems : Collection<ADXRibbonItem>
    {
    }

    public class ADXRibbonTab : ADXRibbonCustomControl
    {
        public ADXRibbonTab() { }
        public ADXRibbonTab(IContainer container) : base(container) { }

        public ADXRibbonControls Controls { get; } = new ADXRibbonControls();
    }

    public class ADXRibbonGroup : ADXRibbonCustomControl
    {
        public ADXRibbonGroup() { }
        public ADXRibbonGroup(IContainer container) : base(container) { }

        public bool AutoScale { get; set; }
        public object Glyph { get; set; }
        public ADXRibbonControls Controls { get; } = new ADXRibbonControls();
    }

    public class ADXRibbonButton : ADXRibbonCustomControl
    {
        public ADXRibbonButton() { }
        public ADXRibbonButton(IContainer container) : base(container) { }

        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public string ImageMso { get; set; }
        public string ScreenTip { get; set; }
        public ADXRibbonXControlSize Size { get; set; }
        public bool ToggleButton { get; set; }
        public bool Pressed { get; set; }
        public ADXParseMsoXmlTypeAs ParseMsoXmlTypeAs { get; set; }

        public event ADXRibbonOnAction_EventHandler OnClick;

        /// <summary>Host side: the user clicks the button; a toggle button changes its Pressed state first.</summary>
        public void Click()
        {
            if (ToggleButton)
                Pressed = !Pressed;
            bool pressed = Pressed;
            RaiseCallback(() => OnClick?.Invoke(this, RibbonControl, pressed));
        }
    }

    public class ADXRibbonCustomDropDown : ADXRibbonCustomControl
    {
        public ADXRibbonCustomDropDown() { }
        public ADXRibbonCustomDropDown(IContainer container) : base(container) { }

        public ADXRibbonItems Items { get; } = new ADXRibbonItems();
        public string SelectedItemId { get; set; }
        public bool ShowCaption { get; set; } = true;
    }

    public class ADXRibbonDropDown : ADXRibbonCustomDropDown
    {
        public ADXRibbonDropDown() { }
        public ADXRibbonDropDown(IContainer container) : base(container) { }

        public event ADXRibbonOnActionSelected_EventHandler OnAction;

        /// <summary>Host side: the user chooses the item with this Id.</summary>
        public void Select(string itemId)
        {
            int index = -1;
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Id == itemId)
                    index = i;
            }
            if (index < 0)
                throw new ArgumentException("No item '" + itemId + "' in drop-down '" + Id + "'.");
            SelectedItemId = itemId;
            RaiseCallback(() => OnAction?.Invoke(this, RibbonControl, itemId, index));
        }
    }

    public class ADXRibbonItem : ADXRibbonCustomControl
    {
        public ADXRibbonItem() { }
        public ADXRibbonItem(IContainer container) : base(container) { }

        public ImageList ImageList { get; set; }
    }

    public class ADXRibbonBox : ADXRibbonCustomControl
    {
        public ADXRibbonBox() { }
        public ADXRibbonBox(IContainer container) : base(container) { }

        public ADXRibbonXBoxStyle BoxStyle { get; set; }
        public ADXRibbonControls Controls { get; } = new ADXRibbonControls();
    }

    public class ADXRibbonButtonGroup : ADXRibbonCustomControl
    {
        public ADXRibbonButtonGroup() { }
        public ADXRibbonButtonGroup(IContainer container) : base(container) { }

        public ADXRibbonControls Controls { get; } = new ADXRibbonControls();
    }

    public class ADXRibbonSeparator : ADXRibbonCustomControl
    {
        public ADXRibbonSeparator() { }
        public ADXRibbonSeparator(IContainer container) : base(container) { }
    }

    public class ADXRibbonSplitButton : ADXRibbonCustomControl
    {
        public ADXRibbonSplitButton() { }
        public ADXRibbonSplitButton(IContainer container) : base(container) { }

        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public ADXRibbonXControlSize Size { get; set; }
        public ADXRibbonControls Controls { get; } = new ADXRibbonControls();
    }

    public class ADXRibbonMenu : ADXRibbonCustomControl
    {
        public ADXRibbonMenu() { }
        public ADXRibbonMenu(IContainer container) : base(container) { }

        public ADXRibbonXControlSize Size { get; set; }
        public ADXRibbonControls Controls { get; } = new ADXRibbonControls();
    }
}
