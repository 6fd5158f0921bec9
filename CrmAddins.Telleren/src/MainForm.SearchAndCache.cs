/*
 * Drives a loaded add-in from the form: searches, cursor-based caching with per-type progress,
 * random call activities, add-in configuration, and owner-drawn icons and images. The search
 * button toggles on whether _cancelSearch is null: a click creates the token source and starts
 * DoSearch, and DoSearch's finally block disposes it and sets it back to null, so each search
 * needs a fresh click. Caching creates _cancelCache, runs DoCache on the thread pool, and sends UI
 * updates back through SmartInvoke. Cursor operations reach the log tree as nodes, and the
 * node-created handler keeps _searchItems, keyed by record id, in step with them while emptying
 * _searchResults.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Storage.Json;
using IXRIRIX.Common.Windows.Extensions;
using UC.CrmAddin.Default;
using Logger = IXRIRIX.Common.Logging.Logger;
using DialogResult = System.Windows.Forms.DialogResult;

namespace CrmAddins.Telleren
{
  public partial class MainForm
  {
    /// <summary>
    /// Starts numberOfSearchesToDo searches at once, all with the same parameters read from the
    /// text boxes, and merges their records into one array. A non-numeric limit or offset makes
    /// Convert.ToInt32 throw while the searches are being built, so the exception lands in the
    /// catch blocks below before any search starts.
    /// </summary>
    private async Task DoSearch(int numberOfSearchesToDo = 1)
    {
      try
      {
        LogEvent("Searching...");

        var searched = Stopwatch.StartNew();

        var searchable = _addin as ISearchFeature;
        // The Select lambda runs while Task.WhenAll enumerates, so every parameter object is built
        // before this line returns. When the new-search box is checked, Query falls back through
        // telephone, email, who, where and what, in that order. If any search faults, abrs.Result
        // inside ContinueWith throws an AggregateException, and awaiting the merged task rethrows
        // it.
        var search = Task.WhenAll(Enumerable.Range(1, numberOfSearchesToDo).Select(i => searchable.Search(new SearchParameters
        {
          EmailAddress = textBoxFindEmail.Text.NullIfEmpty(),
          Places = textBoxFindWhere.Text.NullIfEmpty()?.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries),
          Others = textBoxFindWhat.Text.NullIfEmpty()?.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries),
          Count = Convert.ToInt32(textBoxFindLimit.Text, CultureInfo.CurrentCulture.NumberFormat),
          Names = textBoxFindWho.Text.NullIfEmpty()?.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries),
          TelephoneNumber = string.IsNullOrEmpty(textBoxFindTel.Text) ? null : AreaProvider.Default.CreateNumber(textBoxFindTel.Text, AreaProvider.Default.CreateArea(MyTelComboBox.Text)),
          Query = newSearchCheckBox.Checked ? textBoxFindTel.Text.ExtractPhoneNumber().OrDefaultIfNullOrEmpty(textBoxFindEmail.Text).OrDefaultIfNullOrEmpty(textBoxFindWho.Text).OrDefaultIfNullOrEmpty(textBoxFindWhere.Text).OrDefaultIfNullOrEmpty(textBoxFindWhat.Text) : null,
          Id = textBoxContactId.Text.NullIfEmpty(),
          Offset = Convert.ToInt32(textBoxOffset.Text, CultureInfo.CurrentCulture.NumberFormat),
          WithPictures = checkBoxPictures.Checked
        })))
        .ContinueWith(abrs => abrs.Result.SelectMany(abr => abr.ToEnumerableWithNullCheck()).ToArray());

        var cancel = new TaskCompletionSource<AddressBookRecord[]>(TaskCreationOptions.RunContinuationsAsynchronously);
        using (_cancelSearch.Token.Register(state => ((TaskCompletionSource<AddressBookRecord[]>)state).TrySetResult(null), cancel))
        {
          var completed = await Task.WhenAny(search, cancel.Task).ConfigureAwait(true);
          searched.Stop();

          if (completed == cancel.Task)
          {
            LogEvent($"Search cancelled after {searched.Elapsed}");
            // This exception is caught by the general handler below and logged with an "ERROR: "
            // prefix.
            throw new OperationCanceledException(_cancelSearch.Token);
          }

          var records = await completed;
          LogEvent($"Search found {records.Length} records in {searched.Elapsed}", records);
        }
      }
      catch (AggregateException x)
      {
        // Catches the AggregateException rethrown from the merged task and logs each flattened
        // inner exception on its own line.
        x.Flatten().InnerExceptions?.ForEach(ex => LogEvent("ERROR: " + ex.Message, ex));
      }
      catch (Exception ex)
      {
        LogEvent("ERROR: " + ex.Message, ex);
      }
      finally
      {
        buttonSearch.Text = "search";
        StressButton.Text = "stress";

        // Every outcome passes through here. Setting the field back to null lets the next search
        // click start a new search rather than cancel.
        _cancelSearch.Dispose();
        _cancelSearch = null;
      }
    }

    /// <summary>
    /// Acts as a toggle. While a search is pending (_cancelSearch not null) a click requests
    /// cancellation, and DoSearch's finally block disposes the source. Otherwise the click starts a
    /// single search.
    /// </summary>
    private void ButtonSearch_Click(object sender, EventArgs e)
    {
      try
      {
        if (_cancelSearch != null)
        {
          buttonSearch.Text = "search";
          StressButton.Text = "stress";

          _cancelSearch.Cancel();
        }
        else
        {
          _cancelSearch = new CancellationTokenSource();

          buttonSearch.Text = StressButton.Text = "cancel";
          // DoSearch is not awaited, but it handles its own exceptions, so the catch here only
          // sees failures that happen before its first await.
          DoSearch(1);
        }
      }
      catch (Exception ex)
      {
        LogEvent("SEARCH FAILED", ex);
        buttonSearch.Text = "search";
        StressButton.Text = "stress";
      }
    }

    /// <summary>
    /// Builds a cursor from the page-size and start-from-beginning controls and pages through it on
    /// a worker thread, logging the total time. Cancellation arrives as an
    /// OperationCanceledException and is logged apart from other failures.
    /// </summary>
    private async void ButtonCache_Click(object sender, EventArgs e)
    {
      var wholeTimer = Stopwatch.StartNew();
      try
      {
        var cacheable = (ICursorFeature)_addin;
        // Without delta support the local record index and search results are thrown away before
        // the cursor runs.
        if (!cacheable.SupportsDelta)
        {
          _searchItems.Clear();
          _searchResults = Array.Empty<TreeNode>();
        }

        using (_cancelCache = new CancellationTokenSource())
        {
          buttonCache.Enabled = false;
          buttonCacheCancel.Enabled = true;

          // The HasCached flag for the selected add-in class and instance is saved before the
          // cursor is created.
          settings[SelectedAddinClassComboBox.Text][SelectedInstanceComboBox.Text].HasCached = true;
          await settings.Save().ConfigureAwait(true);

          var cursor = cacheable.GetCursor(new CursorParameters
          {
            MaxPageSize = decimal.ToInt32(numericUpDownCursorMaxPageSize.Value),
            StartFromTheBeginning = CacheFromBeginningCheckBox.Checked
          });
          this.SmartInvoke(() => LogEvent($"Created cursor in {wholeTimer.Elapsed}"));

          await Task.Run(() => DoCache(cursor)).ConfigureAwait(true);
          // This runs only when the cursor finished without error or cancel, so later runs
          // continue instead of starting over.
          CacheFromBeginningCheckBox.Checked = false;

          LogEvent($"Reached end of cursor in {wholeTimer.Elapsed}");
        }
      }
      catch (OperationCanceledException)
      {
        LogEvent($"Cache cancelled in {wholeTimer.Elapsed}");
      }
      catch (Exception ex)
      {
        LogEvent($"CACHE FAILED in {wholeTimer.Elapsed}", ex);
      }
      finally
      {
        buttonCacheCancel.Enabled = false;
        buttonCache.Enabled = true;
      }
    }

    /// <summary>
    /// Reads pages until cancellation or a short page and keeps running totals of added, changed
    /// and deleted records per record type. Each counter dictionary starts with a zero for every id
    /// in _addin.RecordTypes. An operation whose record type id is not among them makes the indexer
    /// throw, which ends caching as a failure.
    /// </summary>
    private async Task DoCache(ICursor cursor)
    {
      var pageTimer = Stopwatch.StartNew();
      var pages = 0;

      var addedPerContactType = new ConcurrentDictionary<string, int>(_addin.RecordTypes.ToDictionary(rt => rt.Id, rt => 0));
      var changedPerContactType = new ConcurrentDictionary<string, int>(_addin.RecordTypes.ToDictionary(rt => rt.Id, rt => 0));
      var deletedPerContactType = new ConcurrentDictionary<string, int>(_addin.RecordTypes.ToDictionary(rt => rt.Id, rt => 0));

      // Cancellation is checked between pages and, inside the loop, between operations. A token
      // cancelled during MoveNext may also end the run by throwing.
      while (!_cancelCache.IsCancellationRequested)
      {
        pageTimer.Restart();

        var operations = await cursor.MoveNext(_cancelCache.Token).ConfigureAwait(true);

        var ops = operations ?? Array.Empty<CursorOperation>();
        foreach (var op in ops)
        {
          if (_cancelCache.IsCancellationRequested)
            break;

          switch (op.OperationType)
          {
            case CursorOperationType.Added:
              addedPerContactType[op.AddressBookRecord.Type.Id]++;
              break;

            case CursorOperationType.Changed:
              changedPerContactType[op.AddressBookRecord.Type.Id]++;
              break;

            case CursorOperationType.Deleted:
              deletedPerContactType[op.AddressBookRecord.Type.Id]++;
              break;

            // Reset zeroes every counter, so the totals count only operations since the last
            // reset.
            case CursorOperationType.Reset:
              foreach (var t in addedPerContactType.Keys)
              {
                addedPerContactType[t] = 0;
                changedPerContactType[t] = 0;
                deletedPerContactType[t] = 0;
              }

              break;
          }
        }

        pageTimer.Stop();
        var pageTime = pageTimer.Elapsed;
        // opCount counts the whole page, including any operations skipped after a cancel.
        var opCount = ops?.Length ?? 0;

        var cursorProgress = $"progress: {addedPerContactType.Values.Sum()} added, {changedPerContactType.Values.Sum()} changed, {deletedPerContactType.Values.Sum()} deleted (in {++pages} iterations)";

        var statsByContactType = new StringBuilder("added: ");
        foreach (var kvp in addedPerContactType)
          statsByContactType.Append($"{kvp.Value} {kvp.Key}; ");
        // AppendLine(Environment.NewLine) writes two line breaks, leaving a blank line between the
        // sections.
        statsByContactType.AppendLine(Environment.NewLine).Append("changed: ");
        foreach (var kvp in changedPerContactType)
          statsByContactType.Append($"{kvp.Value} {kvp.Key}; ");
        statsByContactType.AppendLine(Environment.NewLine).Append("deleted: ");
        foreach (var kvp in deletedPerContactType)
          statsByContactType.Append($"{kvp.Value} {kvp.Key}; ");

        // The strings are built on the worker thread and captured, so the UI delegate only assigns
        // finished values.
        this.SmartInvoke(() =>
        {
          LogEvent($"Got {opCount} operations in {pageTime}", ops);
          labelCursorProgress.Text = cursorProgress;
          labelCursorBreakdown.Text = statsByContactType.ToString();
        });

        // if we did not get a full page, then we are at the end of the cursor
        if (numericUpDownCursorMaxPageSize.Value > opCount || opCount == 0)
          break;
      }
    }

    /// <summary>
    /// The button is disabled at once so repeated clicks send only one request. DoCache sees the
    /// cancel at its next check.
    /// </summary>
    private void ButtonCacheCancel_Click(object sender, EventArgs e)
    {
      buttonCacheCancel.Enabled = false;

      LogEvent("Requesting cache cancel");
      _cancelCache.Cancel();
    }

    private void ButtonBrowse_Click(object sender, EventArgs e)
    {
      if (DialogResult.Cancel != openFileDialog1.ShowDialog(this))
      {
        textBoxAssembly.Text = openFileDialog1.FileName;
      }
    }

    private void ButtonUnload_Click(object sender, EventArgs e)
    {
      UnloadExisting();
    }

    /// <summary>
    /// Fills a contact from the phone number's fields. The first name and email depend on
    /// tel.IsValid.
    /// </summary>
    private static ActivityContact CreateRandomContact(PhoneNumber tel)
    {
      return new ActivityContact
      {
        CausedActivity = AlwaysRandom.Next(0, 1) == 0,
        Ddi = tel.Tel,
        Department = tel.Area.Name,
        DialString = tel.DialString,
        DisplayName = tel.DisplayName,
        DisplayTel = tel.DisplayTel,
        Email = tel.IsValid ? "random@invalid.contact" : "random@valid.contact",
        FirstName = tel.IsValid ? "Valid" : "Invalid",
        GroupId = tel.Area.Code,
        IsExternal = AlwaysRandom.Next(0, 1) == 0,
        LastName = "Contact"
      };
    }

    /// <summary>
    /// With no numbers given, it makes one from the area's country access prefix plus random
    /// digits, using the country's RemainderMax as the count or 10 when the area or country is
    /// null. Otherwise it picks one of the given numbers at random.
    /// </summary>
    private static CallActivityObject2 CreateRandomActivity(string[] telephoneNumbers = null, Area myArea = null)
    {
      PhoneNumber theirTel;
      if (telephoneNumbers == null || telephoneNumbers.Length == 0)
        theirTel = AreaProvider.Default.CreateNumber($@"{myArea?.Country?.StdAccess}{AlwaysRandom.RandomNumericString(myArea?.Country?.RemainderMax ?? 10)}", myArea);
      else
        theirTel = AreaProvider.Default.CreateNumber(telephoneNumbers[AlwaysRandom.Next(0, telephoneNumbers.Length)], myArea);

      var tel = theirTel;

      // The other party's number is the first number's digits reversed, created with no area.
      var myTel = AreaProvider.Default.CreateNumber(new string(tel.Tel.Reverse().ToArray()), (Area)null);

      var callDirections = Enum.GetValues(typeof(CallDirection)).Cast<int>();
      // Picks an integer from the smallest to the largest defined CallDirection value, inclusive,
      // because the upper bound is Max() + 1.
      var cd = (CallDirection)AlwaysRandom.Next(callDirections.Min(), callDirections.Max() + 1);

      var theirContact = CreateRandomContact(theirTel);
      var myContact = CreateRandomContact(myTel);

      // For an incoming call the generated party is Called and the reversed number is Caller; for
      // any other direction the two are swapped. The duration falls between 1 and 30 minutes, and
      // Start is up to 1233 seconds before now in UTC.
      var result = new CallActivityObject2
      {
        CallId = Guid.NewGuid().ToString(),
        Called = cd == CallDirection.Incoming ? theirContact : myContact,
        Caller = cd == CallDirection.Incoming ? myContact : theirContact,
        Completed = AlwaysRandom.Next(0, 2) == 0,
        Direction = cd,
        Duration = TimeSpan.FromMilliseconds(AlwaysRandom.Next(1000 * 60, 1000 * 60 * 30)),
        Start = DateTime.UtcNow.AddSeconds(-AlwaysRandom.Next(0, 1234))
      };

      return result;
    }

    // recreates the record as a bare reference holding only its type and id
    private static AddinRecord MakeRecordRef(AddinRecord record)
    {
      // The related-data reference gets null and default fields and an empty dictionary.
      if (record is AddressBookRecord abr) return new AddressBookRecord(abr.Type, abr.Id);
      if (record is RelatedDataRecord drr) return new RelatedDataRecord(drr.Type, drr.Id, null, default, null, null, new Dictionary<string, object>());

      // Records of any other type, and null, are returned as they came, after a warning.
      Logger.Warning("Could not convert record into reference. " + record?.GetType()?.Name);
      return record;
    }

    /// <summary>
    /// Pre-fills a random activity using the record's telephone numbers and the demo device's area,
    /// then lets the user edit it in a dialog. It returns null unless the dialog ends with OK.
    /// </summary>
    private CallActivityObject2 GetCallActivityData(AddinRecord record)
    {
      // If _demo is null the area is null. If it is not a DeviceBase, the cast throws.
      var activity = CreateRandomActivity((record as AddressBookRecord)?.TelephoneNumbers?.ToArray(), ((DeviceBase)_demo)?.Area);
      using (var callForm = new CallActivityForm())
      {
        callForm.ActivityObject = activity;
        callForm.Record = record;
        if (DialogResult.OK != callForm.ShowDialog(this))
          return null;
        return callForm.ActivityObject;
      }
    }

    private void LogTreeView_NodeCreated(object sender, TreeViewEventArgs e)
    {
      // save the root node of the tree, below which we create new nodes; used for scrolling
      _lastRoot = e.Node;
      while (_lastRoot.Parent != null)
        _lastRoot = _lastRoot.Parent;

      if (AutoScrollToolStripButton.Checked)
        _lastRoot.EnsureVisible();

      var t = e.Node.Tag;

      // check if this node represents a cursor operation; keep track of changes
      if (t is CursorOperation op)
      {
        // Any cursor operation changes the index, so earlier search results are dropped.
        _searchResults = Array.Empty<TreeNode>();

        if (op.OperationType == CursorOperationType.Reset)
        {
          _searchItems.Clear();
        }
        else if (op.OperationType == CursorOperationType.Deleted)
        {
          _searchItems.TryRemove(op.AddressBookRecord.Id, out _);
        }
        else
        {
          // Added, Changed and any other type insert or update by id. The entry keeps the latest
          // record and gathers every node created for that id.
          var sr = _searchItems.GetOrAdd(op.AddressBookRecord.Id, id => new SearchResult());
          sr.Abr = op.AddressBookRecord;
          sr.Nodes.Add(e.Node);
        }
      }

      if (t is AddinRecord)
      {
        // Records are shown in bold; dictionary entries are relabelled as 'key' = 'value'.
        e.Node.NodeFont = new Font(e.Node.TreeView.Font, FontStyle.Bold);
      }
      else if (t is DictionaryEntry kvp)
        e.Node.Text = $@"'{kvp.Key}' = '{kvp.Value}'";
    }

    /// <summary>
    /// Returns the form's own icon for a null or empty buffer. Icon data is read directly, and
    /// other formats are decoded as a bitmap and converted to an icon handle.
    /// </summary>
    private Icon RawImageToIcon(RawImage image)
    {
      if ((image?.Buffer?.Length ?? 0) == 0)
        return Icon;

      using (var ms = new MemoryStream(image.Buffer))
      {
        if (image.MimeType == "image/x-icon")
          return new Icon(ms);

        using (var b = new Bitmap(ms))
          return Icon.FromHandle(b.GetHicon());
      }
    }

    /// <summary>
    /// Looks in the add-in assembly's resources for an image set named after the add-in type and
    /// picks the image closest to the system small-icon size. Any failure gives the standard error
    /// icon.
    /// </summary>
    private Icon AddinIcon
    {
      get
      {
        try
        {
          ImageSet imageSet = ImageSet.FromResources(_addin.GetType().Assembly, _addin.GetType().Name);
          return RawImageToIcon(imageSet.GetClosest(new UcSizeF(SystemInformation.SmallIconSize.Width, SystemInformation.SmallIconSize.Height), out _));
        }
        catch
        {
          return SystemIcons.Error;
        }
      }
    }

    /// <summary>
    /// Shows a config dialog for the add-in, loading values from its storage first and saving them
    /// back only on OK. After saving it re-runs the instance selection handler and, if the user
    /// agrees, unloads and reloads the add-in.
    /// </summary>
    private async void ButtonConfigNew_Click(object sender, EventArgs e)
    {
      try
      {
        var config = _addin.CreateConfiguration();
        if (config == null)
          return;

        using (var configForm = new AddinConfig { Text = $@"{_addin.GetDescription()} - Config ({_addin.GetType()})", Icon = AddinIcon, AutoScroll = true })
        {
          configForm.PopulateConfig(config.Controls);
          var storage = _keyValueStorageFactory.GetCrmAddinStorage(_addin.Id);
          await config.LoadConfig(storage).ConfigureAwait(true);
          if (configForm.ShowDialog(this) == DialogResult.OK)
          {
            await config.SaveConfig(storage).ConfigureAwait(true);
            SelectedInstanceComboBox_SelectedIndexChanged(sender, e);
            if (DialogResult.Yes == MessageBox.Show("Reload addin?", "TELLEREN", MessageBoxButtons.YesNo))
            {
              await _addin.Unload().ConfigureAwait(true);
              ButtonLoad_Click(sender, e);
            }
          }
        }
      }
      catch (Exception ex)
      {
        LogEvent("ERROR: " + ex.Message, ex);
      }
    }

    /// <summary>
    /// Saves HasCached as false for the selected class and instance, and checks
    /// start-from-beginning so the next cache run starts over.
    /// </summary>
    private async void ButtonClearCache_Click(object sender, EventArgs e)
    {
      settings[SelectedAddinClassComboBox.Text][SelectedInstanceComboBox.Text].HasCached = false;
      await settings.Save().ConfigureAwait(true);
      CacheFromBeginningCheckBox.Checked = true;
    }

    private void LogTreeView_NodeMouseHover(object sender, TreeNodeMouseHoverEventArgs e)
    {
      try
      {
        // Only RawImage tags and image-set entries show a preview; hovering any other node hides
        // it.
        if (e.Node?.Tag is RawImage image)
          ShowImage(image);
        else if (e.Node?.Tag is KeyValuePair<UcSizeF, RawImage> kvp)
          ShowImage(kvp.Value);
        else
          pictureBoxPicture.Visible = false;
      }
      catch (Exception ex)
      {
        LogEvent("Failed to show image", ex);
      }
    }

    /// <summary>
    /// The previous image is disposed before it is replaced. Icon data is turned into a bitmap, and
    /// the preview is placed at the mouse position in form coordinates.
    /// </summary>
    private void ShowImage(RawImage image)
    {
      using (var ms = new MemoryStream(image.Buffer))
      {
        pictureBoxPicture.Image?.Dispose();
        if (image.MimeType == "image/x-icon")
        {
          using (var i = new Icon(ms))
            pictureBoxPicture.Image = i.ToBitmap();
        }
        else
        {
          pictureBoxPicture.Image = Image.FromStream(ms);
        }
      }

      pictureBoxPicture.Location = PointToClient(Cursor.Position);
      pictureBoxPicture.Visible = true;
    }

    private void ComboBoxAddin_DrawItem(object sender, DrawItemEventArgs e)
    {
      try
      {
        // there are no values in the list, don't do anything, otherwise we'll get artifacts
        if (e.Index == -1)
          return;

        // Items that are not CrmAddinInfo are left undrawn.
        var info = comboBoxAddin.Items[e.Index] as CrmAddinInfo;
        if (info == null)
          return;

        e.DrawBackground();
        if ((e.State & DrawItemState.NoFocusRect) != DrawItemState.NoFocusRect)
          e.DrawFocusRectangle();

        // icon size
        var iconSize = new SizeF(16, 16);

        // description text with possible details about supported features
        var description = (info.GetDescription() ?? "<?>") + " [" + GetOrAddFeatures(info) + "]";
        // The text starts 18 px from the left, past the icon slot. Selected items use highlight
        // text; otherwise legacy add-ins are grey. The text is centred vertically: in a 20 px row
        // with 14 px text it sits 3 px down.
        e.Graphics.DrawString(
          description,
          e.Font,
          (e.State & DrawItemState.Selected) != DrawItemState.Selected
            ? info.Type?.IsLegacy == true
              ? SystemBrushes.GrayText
              : SystemBrushes.MenuText
            : SystemBrushes.HighlightText,
          e.Bounds.Left + 2 + iconSize.Width,
          e.Bounds.Top + (e.Bounds.Height - e.Graphics.MeasureString(description, e.Font).Height) / 2);

        // find a bitmap from the most suitable colour and size from the set
        var buffer = info.IconSet?.GetClosest(UcSizeF.Size16, out _)?.Buffer;
        if (buffer == null)
          return;

        // draw the image from the bitmap buffer
        using (var ms = new MemoryStream(buffer))
        {
          // Each dimension is capped at 16 px and the icon is drawn 2 px smaller, so a 32x32 image
          // is drawn at 14x14 and an 8x8 one at 6x6.
          var image = Image.FromStream(ms);

          // make image not too big; but keep its size and aspect
          iconSize.Width = Math.Min(16, image.Width);
          iconSize.Height = Math.Min(16, image.Height);

          e.Graphics.DrawImage(
            image,
            e.Bounds.Left + 1,
            e.Bounds.Top + (e.Bounds.Height - iconSize.Height) / 2,
            iconSize.Width - 2,
            iconSize.Height - 2);
        }
      }
      catch (Exception x)
      {
        // Drawing errors are logged rather than passed on.
        Logger.Exception(x);
      }
    }
  }
}
