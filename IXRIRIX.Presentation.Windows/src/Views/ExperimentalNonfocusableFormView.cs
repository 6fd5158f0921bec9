/*
 * Shows a form that stays unfocused when it appears and when it is moved, resized or brought
 * forward. It does this through the no-activate flag in every native call and the extended styles
 * it asks for at handle creation. SetBoundsCore updates the Form's non-public restore fields and
 * clamps the size, then passes the result to BaseSetBoundsCore, which suspends the parent's layout
 * and moves the native window without activating it. The MaximumSize and MinimumSize setters write
 * the Form's track-size entries through reflection, keep the minimum no larger than the maximum,
 * and grow or shrink the current size to fit. All non-public members are looked up by name at each
 * call, so a missing name ends in an exception at run time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IXRIRIX.Presentation.Windows.Views;

public class ExperimentalNonfocusableFormView : FormView
{
    /// <summary>
    /// These are OR'd into the flags argument of SetWindowPos: NOMOVE makes the call ignore x and
    /// y, NOSIZE makes it ignore cx and cy, and NOACTIVATE keeps the window from being activated.
    /// </summary>
    private const int SWP_NOMOVE = 0x2;
    private const int SWP_NOSIZE = 0x1;
    private const int SWP_NOACTIVATE = 0x10;

    /// <summary>
    /// Created in InitializeComponent and disposed in Dispose(true).
    /// </summary>
    private IContainer? components;

    [DllImport("user32.dll")]
    static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
    public static extern bool SetWindowPos(HandleRef hWnd, HandleRef hWndInsertAfter, int x, int y, int cx, int cy, int flags);

    public ExperimentalNonfocusableFormView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Returning true makes Show display the window without activating it; CreateParams asks for
    /// the matching no-activate style on the native window.
    /// </summary>
    protected override bool ShowWithoutActivation
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Two z-order changes in a row, with insert-after values -1 and then -2, both carrying NOMOVE,
    /// NOSIZE and NOACTIVATE. The zero coordinates are therefore ignored, position and size stay as
    /// they are, and focus stays with whichever window holds it.
    /// </summary>
    public override void ShowAgain()
    {
        SetWindowPos(new HandleRef(this, this.Handle), new HandleRef(this, (IntPtr)(-1)), 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
        SetWindowPos(new HandleRef(this, this.Handle), new HandleRef(this, (IntPtr)(-2)), 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
    }

    /// <summary>
    /// Keeps every style from the base and ORs in two extended styles: WS_EX_NOACTIVATE stops
    /// clicks from activating the window, and WS_EX_TOOLWINDOW keeps it off the taskbar. The value
    /// is read when the handle is created, so it only affects windows created afterwards.
    /// </summary>
    protected override CreateParams CreateParams
    {
        get
        {
            const int WS_EX_NOACTIVATE = 0x08000000;
            const int WS_EX_TOOLWINDOW = 0x00000080;
            CreateParams cp = base.CreateParams;
            cp.ExStyle |= (WS_EX_NOACTIVATE | WS_EX_TOOLWINDOW);
            return cp;
        }
    }

    /// <summary>
    /// Each wrapper finds a non-public member by name on each call and invokes it on this form. The
    /// argument array must match that member's parameters in count and type; if the name is not
    /// found, the lookup yields null and the call throws.
    /// </summary>
    System.Drawing.Rectangle ApplyBoundsConstraintsWrapper(params object?[] p)
    {
        return (System.Drawing.Rectangle)typeof(System.Windows.Forms.Form).GetMethod("ApplyBoundsConstraints", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, p);
    }
    bool GetStateWrapper(params object?[] p)
    {
        return (bool)typeof(System.Windows.Forms.Form).GetMethod("GetState", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, p);
    }
    void OnBoundsUpdateWrapper(params object?[] p)
    {
        typeof(System.Windows.Forms.Form).GetMethod("OnBoundsUpdate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, p);
    }
    void InitScalingWrapper(System.Windows.Forms.BoundsSpecified specified)
    {
        typeof(System.Windows.Forms.Control).GetMethod("InitScaling", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, new object[] { specified });
    }
    /// <summary>
    /// Chooses the first static UpdateSpecifiedBounds overload whose parameter count equals the
    /// number of arguments. BaseSetBoundsCore passes six (control, x, y, width, height, specified).
    /// If no overload matches, First throws InvalidOperationException.
    /// </summary>
    void CommonPropertiesUpdateSpecifiedBoundsWrapper(params object?[] p)
    {
        System.Reflection.Assembly.LoadWithPartialName("System.Windows.Forms").GetType("System.Windows.Forms.Layout.CommonProperties").GetMethods(BindingFlags.Static | BindingFlags.NonPublic).Where<System.Reflection.MethodInfo>(w => w is not null && w.Name == "UpdateSpecifiedBounds").Where<System.Reflection.MethodInfo>(f => f.GetParameters().Length == p.Length).First().Invoke(this, p);
    }
    void CommonPropertiesxClearPreferredSizeCache(params object?[] p)
    {
        System.Reflection.Assembly.LoadWithPartialName("System.Windows.Forms").GetType("System.Windows.Forms.Layout.CommonProperties").GetMethod("xClearPreferredSizeCache", BindingFlags.Static | BindingFlags.NonPublic).Invoke(this, p);
    }

    /// <summary>
    /// Reads the Form's restore bookkeeping into locals, updates them for the requested bounds, and
    /// writes them back. It then clamps width and height to the system track sizes and hands off to
    /// BaseSetBoundsCore. A restricted window is first passed through the Form's bounds
    /// constraints.
    /// </summary>
    protected override void SetBoundsCore(int x,
      int y,
      int width,
      int height,
      BoundsSpecified specified)
    {
        var restoredWindowBoundsSpecifiedField = typeof(System.Windows.Forms.Form).GetField("restoredWindowBoundsSpecified", BindingFlags.Instance | BindingFlags.NonPublic);
        var restoredWindowBoundsSpecified = (BoundsSpecified)restoredWindowBoundsSpecifiedField.GetValue(this);
        var restoreBoundsField = typeof(System.Windows.Forms.Form).GetField("restoreBounds", BindingFlags.Instance | BindingFlags.NonPublic);
        var restoreBounds = (System.Drawing.Rectangle)restoreBoundsField.GetValue(this);
        var restoredWindowBoundsField = typeof(System.Windows.Forms.Form).GetField("restoredWindowBounds", BindingFlags.Instance | BindingFlags.NonPublic);
        var restoredWindowBounds = (System.Drawing.Rectangle)restoredWindowBoundsField.GetValue(this);
        var formStateExField = typeof(System.Windows.Forms.Form).GetField("formStateEx", BindingFlags.Instance | BindingFlags.NonPublic);
        var formStateEx = (System.Collections.Specialized.BitVector32)formStateExField.GetValue(this);
        // These two are static section descriptors used to index formStateEx; GetValue ignores the
        // instance argument for static fields.
        var formStateExWindowBoundsWidthIsClientSize = (System.Collections.Specialized.BitVector32.Section)(typeof(System.Windows.Forms.Form).GetField("FormStateExWindowBoundsWidthIsClientSize", BindingFlags.Static | BindingFlags.NonPublic).GetValue(this));
        var formStateExWindowBoundsHeightIsClientSize = (System.Collections.Specialized.BitVector32.Section)(typeof(System.Windows.Forms.Form).GetField("FormStateExWindowBoundsHeightIsClientSize", BindingFlags.Static | BindingFlags.NonPublic).GetValue(this));


        // When the form is minimized or maximized, the requested values go into
        // restoredWindowBounds so they apply on restore. The width and height client-size sections
        // are cleared so the stored numbers count as window size, not client size.
        if (this.WindowState != FormWindowState.Normal)
        {
            // Location bits are recorded only when x or y differs from -1. For example, x = -1 and
            // y = -1 with specified = Location records no location bits, while the X and Y
            // assignments below still run.
            if ((x != -1 || y != -1))
            {
                restoredWindowBoundsSpecified |= specified & BoundsSpecified.Location;
            }

            restoredWindowBoundsSpecified |= specified & BoundsSpecified.Size;

            if ((specified & BoundsSpecified.X) != 0)
            {
                restoredWindowBounds.X = x;
            }

            if ((specified & BoundsSpecified.Y) != 0)
            {
                restoredWindowBounds.Y = y;
            }

            if ((specified & BoundsSpecified.Width) != 0)
            {
                restoredWindowBounds.Width = width;
                formStateEx[formStateExWindowBoundsWidthIsClientSize] = (int)0;
            }

            if ((specified & BoundsSpecified.Height) != 0)
            {
                restoredWindowBounds.Height = height;
                formStateEx[formStateExWindowBoundsHeightIsClientSize] = (int)0;
            }
        }

        // restoreBounds is updated in every window state. A width or height still at -1 is filled
        // even when not specified: with restoreBounds.Width = -1, specified = Location and width =
        // 300, Width becomes 300.
        if ((specified & BoundsSpecified.X) != 0)
        {
            restoreBounds.X = x;
        }

        if ((specified & BoundsSpecified.Y) != 0)
        {
            restoreBounds.Y = y;
        }

        if ((specified & BoundsSpecified.Width) != 0 || restoreBounds.Width == -1)
        {
            restoreBounds.Width = width;
        }

        if ((specified & BoundsSpecified.Height) != 0 || restoreBounds.Height == -1)
        {
            restoreBounds.Height = height;
        }

        // Rectangle and BitVector32 are value types, so the locals above are copies. Without these
        // SetValue calls every change made above would be lost.
        restoredWindowBoundsSpecifiedField.SetValue(this, restoredWindowBoundsSpecified);
        restoredWindowBoundsField.SetValue(this, restoredWindowBounds);
        restoreBoundsField.SetValue(this, restoreBounds);
        formStateExField.SetValue(this, formStateEx);


        Size size;
        // Clamping to the maximum track size happens only in Normal state and only when the size
        // actually changes. For example, if MaxWindowTrackSize.Height is 1100, a requested height
        // of 5000 becomes 1100.
        if (this.WindowState == FormWindowState.Normal)
        {
            if (this.Height != height || this.Width != width)
            {
                size = SystemInformation.MaxWindowTrackSize;
                if (height > size.Height)
                {
                    height = size.Height;
                }

                if (width > size.Width)
                {
                    width = size.Width;
                }
            }
        }


        // The minimum track size is not enforced for borderless and tool-window border styles, or
        // for a form that has a Parent.
        switch (this.FormBorderStyle)
        {
            case FormBorderStyle.None:
            case FormBorderStyle.FixedToolWindow:
            case FormBorderStyle.SizableToolWindow:
                break;
            default:
                if (this.Parent == null)
                {
                    size = SystemInformation.MinWindowTrackSize;
                    if (height < size.Height)
                    {
                        height = size.Height;
                    }

                    if (width < size.Width)
                    {
                        width = size.Width;
                    }
                }

                break;
        }

        // If the constraints change any of the four values, the corrected rectangle is applied
        // with BoundsSpecified.All, since any part may differ. Otherwise the original specified
        // flags are passed through.
        if (this.IsRestrictedWindow)
        {
            System.Drawing.Rectangle rectangle = this.ApplyBoundsConstraintsWrapper(new object[] { x, y, width, height });
            if (rectangle != unchecked(new System.Drawing.Rectangle(x, y, width, height)))
            {
                this.BaseSetBoundsCore(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, System.Windows.Forms.BoundsSpecified.All);
                return;
            }
        }

        this.BaseSetBoundsCore(x, y, width, height, specified);
        return;
    }

    /// <summary>
    /// Suspends the parent's layout, then acts only when at least one of the four values differs
    /// from the current bounds. It records the specified bounds and applies the constraints, which
    /// may change all four values. Without a handle it only updates the stored bounds. With a
    /// handle, and state bit 65536 clear, it raises the bounds update and moves the native window.
    /// The finally block runs even after the early return, so the parent's ResumeLayout always
    /// balances SuspendLayout.
    /// </summary>
    protected void BaseSetBoundsCore(int x, int y, int width, int height, System.Windows.Forms.BoundsSpecified specified)
    {
        if (this.Parent is not null)
        {
            this.Parent.SuspendLayout();
        }
        try
        {
            if ((((this.Left != x) || (this.Top != y)) || (this.Width != width)) || (this.Height != height))
            {
                this.CommonPropertiesUpdateSpecifiedBoundsWrapper(new object[] { this, x, y, width, height, specified });


                System.Drawing.Rectangle currentBounds = this.ApplyBoundsConstraintsWrapper(new object[] { x, y, width, height });


                width = currentBounds.Width;
                height = currentBounds.Height;
                x = currentBounds.X;
                y = currentBounds.Y;

                if (!this.IsHandleCreated)
                {
                    this.UpdateBounds(x, y, width, height);
                    return;
                }
                else
                {
                    if (!this.GetStateWrapper(new object[] { 65536 }))
                    {
                        // 0x0014 is the same value as the 20 labelled SWP_NOZORDER |
                        // SWP_NOACTIVATE in the MinimumSize setter. If only the width changes,
                        // NOMOVE is added and flags become 0x16.
                        int flags = 0x0014;
                        if (this.Left == x && this.Top == y)
                            flags |= SWP_NOMOVE;
                        if (this.Width == width && this.Height == height)
                            flags |= SWP_NOSIZE;

                        this.OnBoundsUpdateWrapper(new object[] { x, y, width, height });
                        // The zero insert-after handle has no effect because the z-order flag in
                        // 0x0014 tells SetWindowPos to ignore it.
                        SetWindowPos(new HandleRef(this, this.Handle), default(System.Runtime.InteropServices.HandleRef), x, y, width, height, flags | SWP_NOACTIVATE);
                    }
                }



            }
        }
        finally
        {
            // Runs on every path, including the no-change case and the early return, so scaling
            // and the parent's layout are refreshed with the original specified flags.
            this.InitScalingWrapper(specified);
            if (this.Parent is not null)
            {
                this.CommonPropertiesxClearPreferredSizeCache(new object[] { this.Parent });
                this.Parent.LayoutEngine.InitLayout(this, specified);
                this.Parent.ResumeLayout(true);
            }
        }
    }


    /// <summary>
    /// Writes the max track-size entries straight into the control's property store instead of
    /// calling the base setter. Setting an equal value does nothing, and a negative dimension
    /// throws. A value of Size.Empty leaves the minimum and the current size alone.
    /// </summary>
    public override Size MaximumSize
    {
        get
        {
            return base.MaximumSize;
        }
        set
        {
            if (!value.Equals(this.MaximumSize))
            {
                if (value.Width < 0 || value.Height < 0)
                {
                    throw new System.ArgumentOutOfRangeException(nameof(MaximumSize));
                }

                var formFields = typeof(System.Windows.Forms.Form)
                .GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .Where(d => d != null)
                .ToDictionary(d => d.Name, d => d);

                var propertyInfo = this.GetType().GetProperty("Properties", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!;

                var props = propertyInfo.GetValue(this)!;

                var getIntegerMethod = (props.GetType().GetMethod("GetInteger", new System.Type[] { typeof(Int32) })!);
                var setIntegerMethod = (props.GetType().GetMethod("SetInteger")!);

                Func<int, int> getInteger = (i) =>
                {
                    return (Int32)getIntegerMethod.Invoke(props, new object[] { i })!;
                };

                Action<int, int> setInteger = (i, j) =>
                {
                    setIntegerMethod.Invoke(props, new object[] { i, j });
                };


                // Reads a static int key from Form by name; the four keys below index the
                // track-size entries in the property store.
                Func<string, int> getConst = (s) => { return (int)typeof(System.Windows.Forms.Form).GetField(s, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(this)!; };

                var mintrackSizeWidth = getConst("PropMinTrackSizeWidth");
                var mintrackSizeHeight = getConst("PropMinTrackSizeHeight");
                var maxtrackSizeWidth = getConst("PropMaxTrackSizeWidth");
                var maxtrackSizeHeight = getConst("PropMaxTrackSizeHeight");

                setInteger(maxtrackSizeWidth, value.Width);
                setInteger(maxtrackSizeHeight, value.Height);

                // Keeps minimum ≤ maximum: with a min track width of 500 and a new maximum of
                // 400x300, the min width becomes 400.
                if (!this.MinimumSize.IsEmpty && !value.IsEmpty)
                {
                    if (getInteger(mintrackSizeWidth) > value.Width)
                    {
                        setInteger(mintrackSizeWidth, value.Width);
                    }
                    if (getInteger(mintrackSizeHeight) > value.Height)
                    {
                        setInteger(mintrackSizeHeight, value.Height);
                    }
                }
                System.Drawing.Size currentSize = this.Size;
                // Shrinks only the dimensions that exceed the new maximum: a Size of 800x450 with
                // a maximum of 600x500 becomes 600x450.
                if (!value.IsEmpty)
                {
                    if (currentSize.Width > value.Width || currentSize.Height > value.Height)
                    {
                        this.Size = new System.Drawing.Size(Math.Min(currentSize.Width, value.Width), Math.Min(currentSize.Height, value.Height));
                    }
                }

                this.OnMaximumSizeChanged(System.EventArgs.Empty);
            }
        }
    }
    /// <summary>
    /// Mirrors the MaximumSize setter: it writes the min track entries, and raises max entries
    /// below the new minimum when both sizes are non-empty. It then grows the current size to the
    /// minimum and raises MinimumSizeChanged. Equal values do nothing, and a negative dimension
    /// throws.
    /// </summary>
    public override Size MinimumSize
    {
        get
        {
            return base.MinimumSize;
        }
        set
        {
            if (!value.Equals(this.MinimumSize))
            {
                if (value.Width < 0 || value.Height < 0)
                {
                    throw new System.ArgumentOutOfRangeException(nameof(MinimumSize));
                }

                var formFields = typeof(System.Windows.Forms.Form)
                .GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .Where(d => d != null)
                .ToDictionary(d => d.Name, d => d);

                var propertyInfo = this.GetType().GetProperty("Properties", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!;

                var props = propertyInfo.GetValue(this)!;

                var getIntegerMethod = (props.GetType().GetMethod("GetInteger", new System.Type[] { typeof(Int32) })!);
                var setIntegerMethod = (props.GetType().GetMethod("SetInteger")!);

                Func<int, int> getInteger = (i) =>
                {
                    return (Int32)getIntegerMethod.Invoke(props, new object[] { i })!;
                };

                Action<int, int> setInteger = (i, j) =>
                {
                    setIntegerMethod.Invoke(props, new object[] { i, j });
                };


                Func<string, int> getConst = (s) => { return (int)typeof(System.Windows.Forms.Form).GetField(s, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(this)!; };

                var mintrackSizeWidth = getConst("PropMinTrackSizeWidth");
                var mintrackSizeHeight = getConst("PropMinTrackSizeHeight");
                var maxtrackSizeWidth = getConst("PropMaxTrackSizeWidth");
                var maxtrackSizeHeight = getConst("PropMaxTrackSizeHeight");

                setInteger(mintrackSizeWidth, value.Width);
                setInteger(mintrackSizeHeight, value.Height);

                if (!this.MaximumSize.IsEmpty && !value.IsEmpty)
                {
                    if (getInteger(maxtrackSizeWidth) < value.Width)
                    {
                        setInteger(maxtrackSizeWidth, value.Width);
                    }
                    if (getInteger(maxtrackSizeHeight) < value.Height)
                    {
                        setInteger(maxtrackSizeHeight, value.Height);
                    }
                }
                // Grows only the dimensions below the new minimum: a Size of 800x450 with a
                // minimum of 1000x300 becomes 1000x450. An empty minimum never triggers this.
                System.Drawing.Size currentSize = this.Size;
                if (currentSize.Width < value.Width || currentSize.Height < value.Height)
                {
                    this.Size = new System.Drawing.Size(Math.Max(currentSize.Width, value.Width), Math.Max(currentSize.Height, value.Height));
                }

                // Pushes the current location and size to the native window without changing
                // z-order or activating it; before the handle exists there is no native window to
                // update.
                if (this.IsHandleCreated)
                {
                    SetWindowPos(new HandleRef(this, this.Handle), default(System.Runtime.InteropServices.HandleRef), this.Location.X, this.Location.Y, this.Size.Width, this.Size.Height, 20 | 0); // SWP_NOZORDER | SWP_NOACTIVATE

                }

                this.OnMinimumSizeChanged(System.EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// components is disposed only when disposing is true; the base class then releases its own
    /// resources in both cases.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Sets up the component container, font-based auto scaling, an 800x450 client area and the
    /// window text.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();

        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(800, 450);
        this.Text = "ExperimentalNonfocusableFormView";
    }
}
