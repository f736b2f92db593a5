/*
 * Saves and restores the state of registered Windows Forms controls in a text file of name=value
 * lines. Each AddParameter overload gives a control a unique name and a running id, then appends
 * it to three parallel lists for its control type, so control, name and id share an index. Save
 * walks the ids in registration order, so lines come out in the order the controls were added.
 * Load matches each line by name alone, so line order does not matter and unknown names are
 * ignored. Only controls registered before a Save or Load are written or read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

class UserSettings
{
    // textbox
    private List<TextBox> mTextbox = new List<TextBox>();
    /// <summary>
    /// Names and ids sit at the same index as their control in mTextbox; the same triple layout
    /// repeats for every control type below.
    /// </summary>
    private List<string> mTextboxName = new List<string>();
    private List<ushort> mTextboxId = new List<ushort>();
    // CheckBox
    private List<CheckBox> mCheckbox = new List<CheckBox>();
    private List<string> mCheckboxName = new List<string>();
    private List<ushort> mCheckboxId = new List<ushort>();
    // ComboBox
    private List<ComboBox> mCombobox = new List<ComboBox>();
    private List<string> mComboboxName = new List<string>();
    private List<ushort> mComboboxId = new List<ushort>();
    // RadioButton
    private List<RadioButton> mRadiobutton = new List<RadioButton>();
    private List<string> mRadiobuttonName = new List<string>();
    private List<ushort> mRadiobuttonId = new List<ushort>();
    // TabControl
    private List<TabControl> mTabcontrol = new List<TabControl>();
    private List<string> mTabcontrolName = new List<string>();
    private List<ushort> mTabcontrolId = new List<ushort>();
    // MaskedTextBox
    private List<MaskedTextBox> mMaskedTextbox = new List<MaskedTextBox>();
    private List<string> mMaskedTextboxName = new List<string>();
    private List<ushort> mMaskedTextboxId = new List<ushort>();
    // ListBox
    private List<ListBox> mListbox = new List<ListBox>();
    private List<string> mListboxName = new List<string>();
    private List<ushort> mListboxId = new List<ushort>();
    // OpenFileDialog
    private List<OpenFileDialog> mOpenFileDialog = new List<OpenFileDialog>();
    private List<string> mOpenFileDialogName = new List<string>();
    private List<ushort> mOpenFileDialogId = new List<ushort>();
    // Panel
    private List<Panel> mPanel = new List<Panel>();
    private List<string> mPanelName = new List<string>();
    private List<ushort> mPanelId = new List<ushort>();

    // parameter 
    //number of registered parameters
    private ushort parameterCount=0;

    // methods
    private void CreateUniqueName(ref string parameterName, ushort suffix = 1)
    {
        // The name is checked against every registered control of every type, so names are unique
        // across the whole instance, not just within one type.
        bool isDuplicate = false;
        for (int i = 0; i < mTextbox.Count; i++)
            if (mTextboxName[i] == parameterName)
                isDuplicate = true;
        for (int i = 0; i < mCheckbox.Count; i++)
            if (mCheckboxName[i] == parameterName)
                isDuplicate = true;
        for (int i = 0; i < mCombobox.Count; i++)
            if (mComboboxName[i] == parameterName)
                isDuplicate = true;
        for (int i = 0; i < mRadiobutton.Count; i++)
            if (mRadiobuttonName[i] == parameterName)
                isDuplicate = true;
        for (int i = 0; i < mTabcontrol.Count; i++)
            if (mTabcontrolName[i] == parameterName)
                isDuplicate = true;
        for (int i = 0; i < mMaskedTextbox.Count; i++)
            if (mMaskedTextboxName[i] == parameterName)
                isDuplicate = true;
        for (int i = 0; i < mListbox.Count; i++)
            if (mListboxName[i] == parameterName)
                isDuplicate = true;
        for (int i = 0; i < mOpenFileDialog.Count; i++)
            if (mOpenFileDialogName[i] == parameterName)
                isDuplicate = true;
        for (int i = 0; i < mPanel.Count; i++)
            if (mPanelName[i] == parameterName)
                isDuplicate = true;

        if (!isDuplicate)
            return;

        // Example: if "box" is taken, suffix 1 yields "box(1)"; if that is taken too, the next
        // call strips from the last '(' and tries "box(2)", and so on until a free name is found.
        if (suffix==1)
            parameterName += "(" + suffix + ")";
        else
        {
            // At a suffix above 1 the name always ends in the "(n)" added by the previous call, so
            // the last '(' marks its start even if the base name has parentheses of its own.
            parameterName = parameterName.Remove(parameterName.LastIndexOf('('));
            parameterName += "(" + suffix + ")";
        }
        suffix++;
        CreateUniqueName(ref parameterName, suffix); //recursion
    }


    /// <summary>
    /// The control's Name is used when no name is given. '=' is replaced because Load splits each
    /// line at the first '=', so a key must not contain one.
    /// </summary>
    public void AddParameter(TextBox textbox, string parameterName="")
    {
        string _parameterName = (parameterName != "") ? parameterName : textbox.Name;
        _parameterName = _parameterName.Replace('=', '_');
        CreateUniqueName(ref _parameterName, 1);
        mTextboxName.Add(_parameterName);
        // The id is the registration position, counted across all control types; Save uses it to
        // order the lines.
        mTextboxId.Add(parameterCount);
        mTextbox.Add(textbox);
        parameterCount++;
    }

    public void AddParameter(CheckBox checkbox, string parameterName = "")
    {
        string _parameterName = (parameterName != "") ? parameterName : checkbox.Name;
        _parameterName = _parameterName.Replace('=', '_');
        CreateUniqueName(ref _parameterName, 1);
        mCheckboxName.Add(_parameterName);
        mCheckboxId.Add(parameterCount);
        mCheckbox.Add(checkbox);
        parameterCount++;
    }

    public void AddParameter(ComboBox combobox, string parameterName = "")
    {
        string _parameterName = (parameterName != "") ? parameterName : combobox.Name;
        _parameterName = _parameterName.Replace('=', '_');
        CreateUniqueName(ref _parameterName, 1);
        mComboboxName.Add(_parameterName);
        mComboboxId.Add(parameterCount);
        mCombobox.Add(combobox);
        parameterCount++;
    }

    public void AddParameter(RadioButton radiobutton, string parameterName = "")
    {
        string _parameterName = (parameterName != "") ? parameterName : radiobutton.Name;
        _parameterName = _parameterName.Replace('=', '_');
        CreateUniqueName(ref _parameterName, 1);
        mRadiobuttonName.Add(_parameterName);
        mRadiobuttonId.Add(parameterCount);
        mRadiobutton.Add(radiobutton);
        parameterCount++;
    }

    public void AddParameter(TabControl tabcontrol, string parameterName = "")
    {
        string _parameterName = (parameterName != "") ? parameterName : tabcontrol.Name;
        _parameterName = _parameterName.Replace('=', '_');
        CreateUniqueName(ref _parameterName, 1);
        mTabcontrolName.Add(_parameterName);
        mTabcontrolId.Add(parameterCount);
        mTabcontrol.Add(tabcontrol);
        parameterCount++;
    }

    public void AddParameter(MaskedTextBox maskedTextbox, string parameterName = "")
    {
        string _parameterName = (parameterName != "") ? parameterName : maskedTextbox.Name;
        _parameterName = _parameterName.Replace('=', '_');
        CreateUniqueName(ref _parameterName, 1);
        mMaskedTextboxName.Add(_parameterName);
        mMaskedTextboxId.Add(parameterCount);
        mMaskedTextbox.Add(maskedTextbox);
        parameterCount++;
    }

    public void AddParameter(ListBox listbox, string parameterName = "")
    {
        string _parameterName = (parameterName != "") ? parameterName : listbox.Name;
        _parameterName = _parameterName.Replace('=', '_');
        CreateUniqueName(ref _parameterName, 1);
        mListboxName.Add(_parameterName);
        mListboxId.Add(parameterCount);
        mListbox.Add(listbox);
        parameterCount++;
    }

    public void AddParameter(OpenFileDialog openFileDialog, string parameterName = "")
    {
        // OpenFileDialog has no Name property to fall back on, so a fixed base name is used and
        // repeats become openFileDialog(1), openFileDialog(2), and so on.
        string _parameterName = (parameterName != "") ? parameterName : "openFileDialog";
        _parameterName = _parameterName.Replace('=', '_');
        CreateUniqueName(ref _parameterName, 1);
        mOpenFileDialogName.Add(_parameterName);
        mOpenFileDialogId.Add(parameterCount);
        mOpenFileDialog.Add(openFileDialog);
        parameterCount++;
    }

    public void AddParameter(Panel panel, string parameterName = "")
    {
        string _parameterName = (parameterName != "") ? parameterName : panel.Name;
        _parameterName = _parameterName.Replace('=', '_');
        CreateUniqueName(ref _parameterName, 1);
        mPanelName.Add(_parameterName);
        mPanelId.Add(parameterCount);
        mPanel.Add(panel);
        parameterCount++;
    }

    /// <summary>
    /// Text is saved for text, masked and combo boxes, Checked for check boxes and radio buttons,
    /// SelectedIndex for tabs and lists, InitialDirectory for dialogs and Visible for panels
    /// whose parent is shown.
    /// </summary>
    public void Save(string filename)
    {
        // File.Delete raises no error when the file is absent, and WriteAllLines at the end
        // creates the file anew.
        List<string> settingsList = new List<string>();
        
        //clear older settings
        File.Delete(filename);

        // Each id is held by exactly one list, so each pass writes at most one line; for example,
        // id 0 as a text box and id 1 as a check box give "name=text" and then "name=True".
        for (int i = 0; i < parameterCount; i++)
        {
            for (int j = 0; j < mTextbox.Count; j++)
            {
                if (mTextboxId[j] == i)
                {
                    // A multiline text is escaped so that its line breaks stay on one line.
                    settingsList.Add(mTextboxName[j] + "=" + (mTextbox[j].Multiline ? Regex.Escape(mTextbox[j].Text) : mTextbox[j].Text));
                    // Ids are unique, so the first match is the only one.
                    break;
                }
            }

            for (int j = 0; j < mCheckbox.Count; j++)
            {
                if (mCheckboxId[j] == i)
                {
                    // bool.ToString writes "True" or "False"; Load compares in lower case, so
                    // either spelling reads back.
                    settingsList.Add(mCheckboxName[j] + "=" + mCheckbox[j].Checked);
                    break;
                }
            }

            for (int j = 0; j < mCombobox.Count; j++)
            {
                if (mComboboxId[j] == i)
                {
                    settingsList.Add(mComboboxName[j] + "=" + mCombobox[j].Text);
                    break;
                }
            }

            for (int j = 0; j < mRadiobutton.Count; j++)
            {
                if (mRadiobuttonId[j] == i)
                {
                    // Each radio button gets its own True/False line, so every button in a group
                    // is restored separately.
                    settingsList.Add(mRadiobuttonName[j] + "=" + mRadiobutton[j].Checked);
                    break;
                }
            }

            for (int j = 0; j < mTabcontrol.Count; j++)
            {
                if (mTabcontrolId[j] == i)
                {
                    // The index is saved rather than the tab name, so reordering the tabs changes
                    // which tab a saved file restores.
                    settingsList.Add(mTabcontrolName[j] + "=" + mTabcontrol[j].SelectedIndex);
                    break;
                }
            }

            for (int j = 0; j < mMaskedTextbox.Count; j++)
            {
                if (mMaskedTextboxId[j] == i)
                {
                    settingsList.Add(mMaskedTextboxName[j] + "=" + mMaskedTextbox[j].Text);
                    break;
                }
            }

            for (int j = 0; j < mListbox.Count; j++)
            {
                if (mListboxId[j] == i)
                {
                    // -1 is saved when nothing is selected, and loading it clears the selection.
                    settingsList.Add(mListboxName[j] + "=" + mListbox[j].SelectedIndex);
                    break;
                }
            }

            for (int j = 0; j < mOpenFileDialog.Count; j++)
            {
                if (mOpenFileDialogId[j] == i)
                {
                    // Only the dialog's starting folder is kept, not the chosen file.
                    settingsList.Add(mOpenFileDialogName[j] + "=" + mOpenFileDialog[j].InitialDirectory);
                    break;
                }
            }

            for (int j = 0; j < mPanel.Count; j++)
            {
                if (mPanelId[j] == i)
                {
                    // Visible reads false while a parent is hidden, so such a panel is not saved and
                    // keeps its own state.
                    if (mPanel[j].Parent == null || mPanel[j].Parent.Visible)
                        settingsList.Add(mPanelName[j] + "=" + mPanel[j].Visible);
                    break;
                }
            }
        }

        // When nothing is registered, an empty file is written.
        File.WriteAllLines(filename, settingsList.ToArray());
    }

    public void Load(string filename)
    {
        // If the file is missing, all controls keep their current state.
        if (!File.Exists(filename))
            return;
        
        string[] settingsList = File.ReadAllLines(filename);

        foreach (string s in settingsList)
        {
            string[] keyValuePair = s.Split(new[] {'='}, 2); //split at the first '=' only, the rest belongs to the value
            if (keyValuePair.Length == 2) //skip lines without a value
            {
                // Names are unique, so at most one control across all lists matches a key, but
                // every list is still scanned.
                for (int i = 0; i < mTextbox.Count; i++)
                {
                    if (mTextboxName[i] == keyValuePair[0])
                    {
                        // Unescape reverses the escaping Save applied to multiline boxes; a
                        // single-line box takes the value exactly as written.
                        mTextbox[i].Text = mTextbox[i].Multiline ? Regex.Unescape(keyValuePair[1]) : keyValuePair[1];
                    }
                }

                for (int i = 0; i < mCheckbox.Count; i++)
                {
                    if (mCheckboxName[i] == keyValuePair[0])
                    {
                        // "true" in any case checks the box, "false" unchecks it, and any other
                        // text keeps the current state; for example, "TRUE" checks it and "yes"
                        // leaves it alone.
                        mCheckbox[i].Checked = (keyValuePair[1].ToLower() == "true") || ((keyValuePair[1].ToLower() != "false") && (mCheckbox[i].Checked));
                    }
                }

                for (int i = 0; i < mCombobox.Count; i++)
                {
                    if (mComboboxName[i] == keyValuePair[0])
                    {
                        // Index 0 is selected first, so a value that matches no item falls back to
                        // the first item; a box with no items keeps its state.
                        if (mCombobox[i].Items.Count > 0)
                            mCombobox[i].SelectedIndex = 0;
                        foreach (object j in mCombobox[i].Items)
                        {
                            // Items are compared by ToString, which matches the Text that Save
                            // wrote; the first equal item wins.
                            if (j.ToString() == keyValuePair[1])
                            {
                                mCombobox[i].SelectedItem = j;
                                break;
                            }
                        }
                    }
                }

                for (int i = 0; i < mRadiobutton.Count; i++)
                {
                    if (mRadiobuttonName[i] == keyValuePair[0])
                    {
                        mRadiobutton[i].Checked = (keyValuePair[1].ToLower() == "true") || ((keyValuePair[1].ToLower() != "false") && (mRadiobutton[i].Checked));
                    }
                }

                for (int i = 0; i < mTabcontrol.Count; i++)
                {
                    if (mTabcontrolName[i] == keyValuePair[0])
                    {
                        // This conversion is outside any try, so a non-numeric value throws
                        // FormatException out of Load, and the remaining lines are not applied.
                        mTabcontrol[i].SelectedIndex = Convert.ToInt32(keyValuePair[1]);
                    }
                }

                for (int i = 0; i < mMaskedTextbox.Count; i++)
                {
                    if (mMaskedTextboxName[i] == keyValuePair[0])
                    {
                        mMaskedTextbox[i].Text = keyValuePair[1];
                    }
                }

                for (int i = 0; i < mListbox.Count; i++)
                {
                    // Unlike for tabs, a bad number or an index the list rejects is swallowed
                    // here, leaving the selection unchanged.
                    try
                    {
                        if (mListboxName[i] == keyValuePair[0])
                        {
                            mListbox[i].SelectedIndex = Convert.ToInt32(keyValuePair[1]);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                for (int i = 0; i < mOpenFileDialog.Count; i++)
                {
                    if (mOpenFileDialogName[i] == keyValuePair[0])
                    {
                        // Only the dialog's starting folder is restored.
                        mOpenFileDialog[i].InitialDirectory = keyValuePair[1];
                    }
                }

                for (int i = 0; i < mPanel.Count; i++)
                {
                    if (mPanelName[i] == keyValuePair[0])
                    {
                        // Panels follow the same true, false or keep rule as check boxes; a panel
                        // that Save skipped because its parent was hidden has no line and keeps
                        // its visibility.
                        mPanel[i].Visible = (keyValuePair[1].ToLower() == "true") || ((keyValuePair[1].ToLower() != "false") && (mPanel[i].Visible));
                    }
                }
            }
        }
    }
}
