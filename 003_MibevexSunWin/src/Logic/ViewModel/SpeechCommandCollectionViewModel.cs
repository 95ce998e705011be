/*
 * Keeps a flat, name-sorted list of speech commands and the folders built from their path names,
 * and mirrors the visible entries into a second sorted list for display. InsertSpeechCommand first
 * creates any missing folder for each path level and then sorts the command in. Which folder an
 * entry belongs to is not stored here; it is worked out each time from a case-insensitive
 * name-prefix test. A CollectionChanged handler on Items subscribes every new entry so that
 * IsVisible changes add it to or remove it from VisibleItems. A separate folder handler reacts to
 * IsExpanded by hiding or showing entries beneath the folder and dropping hidden ones from the
 * selection.
 */
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.SpeechCommands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media.TextFormatting;

namespace Mibevex.SunWin.Logic.ViewModel;

public class SpeechCommandCollectionViewModel:BaseNotifyPropertyChanged
{
    private SpeechCommandItemViewModel? _SelectedSpeechCommand;
    public SpeechCommandItemViewModel? SelectedSpeechCommand
    {
        get => _SelectedSpeechCommand;
        set => SetField(ref _SelectedSpeechCommand, value);
    }

    /// <summary>
    /// Multi-selection that may hold folders as well as commands; GetSelectedSpeechCommands expands
    /// folders into their commands.
    /// </summary>
    private ObservableCollection<SpeechCommandItemViewModel> _SelectedSpeechCommands = new ObservableCollection<SpeechCommandItemViewModel>();
    public ObservableCollection<SpeechCommandItemViewModel> SelectedSpeechCommands
    {
        get => _SelectedSpeechCommands;
        set => SetField(ref _SelectedSpeechCommands, value);
    }

    private string _Name = "";
    public string Name
    {
        get => _Name;
        set => SetField(ref _Name, value);
    }
    public required Func<string> CreateName { get; set; }
    public bool HaveAddedOrRemovedCommands { get; set; }

    /// <summary>
    /// All folders and commands in one list, kept in ascending case-insensitive ordinal order of
    /// Name by SortedInsert.
    /// </summary>
    public ObservableCollection<SpeechCommandItemViewModel> Items { get; set; } = new ObservableCollection<SpeechCommandItemViewModel>();
    /// <summary>
    /// Entries of Items whose IsVisible is true, in the same name order; maintained by
    /// Items_CollectionChanged and SpeechCommandItem_PropertyChanged.
    /// </summary>
    public ObservableCollection<SpeechCommandItemViewModel> VisibleItems { get; set; } = new ObservableCollection<SpeechCommandItemViewModel>();
    public bool IsReadOnly { get; set; } = true;
    public Guid PostProcessId { get; set; }
    public IEnumerable<SpeechCommand> OriginalSpeechCommands { get; set; } = Array.Empty<SpeechCommand>();

    public SpeechCommandCollectionViewModel()
    {
        // Every entry added to Items, including folders from EnsureFolderExists, is hooked for
        // IsVisible changes through this handler.
        Items.CollectionChanged += Items_CollectionChanged;
    }

    public void InsertSpeechCommand(SpeechCommandViewModel speechCommand)
    {
        // Folders for each level of the command's path are created before the command is placed by
        // name among them.
        EnsureFolderExists(speechCommand);
        SortedInsert(speechCommand, Items);
    }

    public void Clear()
    {
        // Only the folder expand handler is detached here; the Reset raised by Items.Clear is
        // handled in Items_CollectionChanged, which empties VisibleItems.
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i] is SpeechCommandFolderViewModel speechCommandFolder)
            {
                speechCommandFolder.PropertyChanged -= SpeechCommandFolder_PropertyChanged;
            }
        }
        Items.Clear();
    }

    /// <summary>
    /// Stops at the first command whose ContainsChanges is set, calls UpdateContainsChanges on it
    /// and returns true; later commands are not visited and folders are skipped.
    /// </summary>
    public bool ContainsChanges()
    {
        foreach (var item in Items)
        {
            if (item is SpeechCommandViewModel speechCommand && speechCommand.ContainsChanges)
            {
                speechCommand.UpdateContainsChanges();
                return true;
            }
        }
        return false;
    }


    public List<SpeechCommandViewModel> GetAllSpeechCommands()
    {
        List<SpeechCommandViewModel> list = new List<SpeechCommandViewModel>();
        foreach (var item in Items)
        {
            if (item is SpeechCommandViewModel speechCommandViewModel)
            {
                list.Add(speechCommandViewModel);
            }
        }
        return list;
    }
    
    /// <summary>
    /// Exact, case-sensitive match on Name over folders and commands alike; the first in sorted
    /// order wins, null if none.
    /// </summary>
    public SpeechCommandItemViewModel? FindSpeechCommand(string speechCommandName)
    {
        foreach (var item in Items)
        {
            if (speechCommandName == item.Name)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// A selected folder adds every command whose name starts with the folder name, so commands in
    /// nested subfolders are included; the set drops duplicates when a command is selected both
    /// directly and through a folder.
    /// </summary>
    public HashSet<SpeechCommandViewModel> GetSelectedSpeechCommands()
    {
        var allSelectedSpeechCommands = new HashSet<SpeechCommandViewModel>();
        foreach (var selectedItem in SelectedSpeechCommands)
        {
            if (selectedItem is SpeechCommandViewModel speechCommand)
            {
                if(!allSelectedSpeechCommands.Contains(speechCommand))
                {
                    allSelectedSpeechCommands.Add(speechCommand);
                }
                
            }else if(selectedItem is SpeechCommandFolderViewModel folder)
            {
                var foldersSpeechCommands = GetSpeechCommandsInFolder(folder);
                foreach(var item in foldersSpeechCommands)
                {
                    if (!allSelectedSpeechCommands.Contains(item))
                    {
                        allSelectedSpeechCommands.Add(item);
                    }
                }
            }
        }
        return allSelectedSpeechCommands;
    }
    private List<SpeechCommandViewModel> GetSpeechCommandsInFolder(SpeechCommandFolderViewModel folder)
    {
        List<SpeechCommandViewModel> speechCommands = new List<SpeechCommandViewModel>();
        foreach (var item in Items)
        {
            if (item is SpeechCommandViewModel speechCommand)
            {
                if(IsSpeechCommandInFolder(folder, speechCommand))
                {
                    speechCommands.Add(speechCommand);
                }
            }
        }
        return speechCommands;
    }

    /// <summary>
    /// Removes the first entry equal to the command, then removes every folder left with no command
    /// under its name prefix.
    /// </summary>
    public void RemoveSpeechCommand(SpeechCommandViewModel speechCommand)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i] is SpeechCommandViewModel item && item == speechCommand)
            {
                Items[i].PropertyChanged -= SpeechCommandItem_PropertyChanged;
                Items.RemoveAt(i);
                break;
            }
        }

        //Remove folders without items
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i] is SpeechCommandFolderViewModel folder && CountSpeechCommandsInFolder(folder) == 0)
            {
                Items[i].PropertyChanged -= SpeechCommandItem_PropertyChanged;
                Items.RemoveAt(i);
                // Step back so the entry that shifted into index i is checked too.
                i--;
            }
        }
    }

    /// <summary>
    /// Counts commands at any depth, so a parent whose only commands sit in a subfolder is kept.
    /// </summary>
    private int CountSpeechCommandsInFolder(SpeechCommandFolderViewModel folder)
    {
        int count = 0;
        foreach (var item in Items)
        {
            if (item is SpeechCommandViewModel speechCommand)
            {
                if (IsSpeechCommandInFolder(folder, speechCommand))
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Inserts before the first entry whose Name is greater ignoring case, so equal names go after
    /// existing ones. Example: with ["a", "c"], "B" is greater than "a" and less than "c", so it
    /// lands at index 1; "d" matches nothing and is appended.
    /// </summary>
    private void SortedInsert(SpeechCommandItemViewModel speechCommand, ObservableCollection<SpeechCommandItemViewModel> collection)
    {
        if (collection.Count == 0)
        {
            collection.Add(speechCommand);
            return;
        }
        string newItemName = speechCommand.Name;
        for (int i = 0; i < collection.Count; i++)
        {
            string itemName = collection[i].Name;
            if (string.Compare(newItemName, itemName, StringComparison.OrdinalIgnoreCase) < 0) // -1 means indexOfSecondElement is greater than the first
            {
                collection.Insert(i, speechCommand);
                return;
            }
        }
        collection.Add(speechCommand);
    }

    /// <summary>
    /// For PathNames ["x", "y"] this ensures a folder for ["x"] and then for ["x", "y"]; an empty
    /// path adds no folder.
    /// </summary>
    private void EnsureFolderExists(SpeechCommandViewModel speechCommand)
    {
        if (speechCommand.PathNames.Count <= 0)
            return;

        var paths = new List<string>();
        foreach (var pathName in speechCommand.PathNames)
        {
            paths.Add(pathName);
            EnsureFolderExists(paths);
        }
    }

    private void EnsureFolderExists(List<string> folderPath)
    {
        if (folderPath.Count == 0)
            return;

        // Segments are joined with no separator, so ["x", "y"] gives Name "xy", DisplayName "y"
        // and Depth 1; an existing folder is found by exact, case-sensitive Name.
        string folderName = string.Join("", folderPath);
        string folderText = folderPath.Last();

        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i] is SpeechCommandFolderViewModel item && item.Name == folderName)
            {
                return; //FolderExists
            }
        }

        SpeechCommandFolderViewModel folder = new SpeechCommandFolderViewModel()
        {
            Name = folderName,
            DisplayName = folderText,
            Depth = folderPath.Count - 1,
            IsExpanded = true,
        };
        // Hooked before insertion so later IsExpanded changes update the folder's contents; the
        // IsVisible handler is added separately by Items_CollectionChanged.
        folder.PropertyChanged += SpeechCommandFolder_PropertyChanged;
        SortedInsert(folder, Items);
    }

    /// <summary>
    /// Both names are lowercased, so this is a case-insensitive prefix test that matches commands
    /// at any depth below the folder, not only direct children.
    /// </summary>
    private bool IsSpeechCommandInFolder(SpeechCommandFolderViewModel folder, SpeechCommandViewModel speechCommand)
    {
        return speechCommand.Name.ToLower().StartsWith(folder.Name.ToLower());
    }
    private bool IsSpeechCommandFolderInFolder(SpeechCommandFolderViewModel folder, SpeechCommandFolderViewModel childFolder)
    {
        return childFolder.Name.ToLower().StartsWith(folder.Name.ToLower());
    }

    /// <summary>
    /// Together with CollapseFolders this records collapsed folder names so they can be applied
    /// again to folders with the same Name; new folders start expanded.
    /// </summary>
    public HashSet<string> GetCollapsedFolders()
    {
        var collapsedFolders = new HashSet<string>();
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i] is SpeechCommandFolderViewModel folder && folder.IsExpanded == false)
            {
                if (!collapsedFolders.Contains(folder.Name))
                    collapsedFolders.Add(folder.Name);
            }
        }
        return collapsedFolders;
    }
    /// <summary>
    /// Names without a matching folder are ignored; if the folder raises PropertyChanged, its
    /// contents are hidden by SpeechCommandFolder_PropertyChanged.
    /// </summary>
    public void CollapseFolders(HashSet<string> folders)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i] is SpeechCommandFolderViewModel folder && folders.Contains(folder.Name))
            {
                folder.IsExpanded = false;
            }
        }
    }

    private void Items_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems is not null)
        {
            foreach (SpeechCommandItemViewModel newItem in e.NewItems)
            {
                newItem.PropertyChanged += SpeechCommandItem_PropertyChanged;
                if(newItem.IsVisible && !VisibleItems.Contains(newItem))
                {
                    SortedInsert(newItem, VisibleItems);
                }
            }
        }
        if (e.OldItems is not null)
        {
            foreach (SpeechCommandItemViewModel oldItem in e.OldItems)
            {
                oldItem.PropertyChanged -= SpeechCommandItem_PropertyChanged;
                VisibleItems.Remove(oldItem);
            }
        }

        // A Reset carries no OldItems, so handlers are removed from whatever is still in
        // VisibleItems before it is emptied.
        if(e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
        {
            foreach(var i in VisibleItems.ToList())
            {
                i.PropertyChanged -= SpeechCommandItem_PropertyChanged;
            }
            VisibleItems.Clear();
        }
    }

    /// <summary>
    /// Hiding removes the entry from VisibleItems; showing inserts it in name order unless already
    /// present, so repeated notifications add no duplicates.
    /// </summary>
    private void SpeechCommandItem_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(SpeechCommandItemViewModel.IsVisible)
            || sender is not SpeechCommandItemViewModel item)
        {
            return;
        }
        if (!item.IsVisible)
        {
            if (VisibleItems.Contains(item))
            {
                VisibleItems.Remove(item);
            }
        }else if (!VisibleItems.Contains(item))
        {
            SortedInsert(item, VisibleItems);
        }
    }

    /// <summary>
    /// Collapsing hides every descendant at any depth and removes it from both selection
    /// properties; expanding goes through ShowChildrenIfExpanded, which respects nested folders'
    /// own state.
    /// </summary>
    private void SpeechCommandFolder_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (sender is SpeechCommandFolderViewModel folder)
        {
            if (e.PropertyName == nameof(SpeechCommandFolderViewModel.IsExpanded))
            {
                if(folder.IsExpanded == false)
                {
                    foreach(var item in GetSpeechCommandItemsInFolder(folder))
                    {
                        item.IsVisible = false;
                        if (SelectedSpeechCommands.Contains(item))
                        {
                            SelectedSpeechCommands.Remove(item);
                        }
                        if (SelectedSpeechCommand == item)
                        {
                            SelectedSpeechCommand = null;
                        }
                    }
                }
                else
                {
                    ShowChildrenIfExpanded(folder);
                }
            }
        }
    }

    private List<SpeechCommandItemViewModel> GetSpeechCommandItemsInFolder(SpeechCommandFolderViewModel folder)
    {
        var items = new List<SpeechCommandItemViewModel>();
        foreach(var item in Items)
        {
            // The folder's own name starts with itself, so it would otherwise be counted as its
            // own child.
            if (item == folder)
                continue;


            if (item is SpeechCommandViewModel speechCommand)
            {
                if (IsSpeechCommandInFolder(folder, speechCommand))
                {
                    items.Add(speechCommand);
                }
            }
            else if(item is SpeechCommandFolderViewModel speechCommandFolder)
            {
                if(IsSpeechCommandFolderInFolder(folder, speechCommandFolder))
                {
                    items.Add(speechCommandFolder);
                }
            }
        }
        return items;
    }

    /// <summary>
    /// Shows each direct child of an expanded folder and recurses into child folders, where a
    /// collapsed child sets its own children hidden. Example: expanding A with collapsed subfolder
    /// B shows B, then the call for B hides and deselects B's children.
    /// </summary>
    private void ShowChildrenIfExpanded(SpeechCommandFolderViewModel folder)
    {
        foreach (var item in GetSpeechCommandItemsDirectChildrenInFolder(folder))
        {
            item.IsVisible = folder.IsExpanded;

            if (folder.IsExpanded)
            {
                if (item is SpeechCommandFolderViewModel childFolder)
                {
                    ShowChildrenIfExpanded(childFolder);
                }
            }

            if (!item.IsVisible)
            {
                if (SelectedSpeechCommands.Contains(item))
                {
                    SelectedSpeechCommands.Remove(item);
                }
                if (SelectedSpeechCommand == item)
                {
                    SelectedSpeechCommand = null;
                }
            }
        }
    }

    // Finds objects that has the folder as a parent but not folders nested deeper.
    private List<SpeechCommandItemViewModel> GetSpeechCommandItemsDirectChildrenInFolder(SpeechCommandFolderViewModel folder)
    {
        var items = new List<SpeechCommandItemViewModel>();
        foreach (var item in Items)
        {
            if (item == folder)
                continue;

            if (!item.Name.ToLower().StartsWith(folder.Name.ToLower()))
                continue;

            if (item is not SpeechCommandViewModel && item is not SpeechCommandFolderViewModel)
                continue;

            // Direct children are found by counting '/': a command needs as many as the folder, a
            // subfolder exactly one more. With folder "a/" (one), command "a/x" (one) and folder
            // "a/b/" (two) qualify; command "a/b/y" (two) does not.
            if (item is SpeechCommandViewModel && folder.Name.Count(x => x == '/') != item.Name.Count(x => x == '/'))
                continue;

            if (item is SpeechCommandFolderViewModel itemFolder && folder.Name.Count(x => x == '/') + 1 != item.Name.Count(x => x == '/'))
                continue;

            items.Add(item);
        }
        return items;
    }
}
