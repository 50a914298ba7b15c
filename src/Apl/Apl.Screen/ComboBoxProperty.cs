/*
 * Fills a WPF ComboBox with name/number pairs and reads back the selected pair. The local
 * ComboBoxItem class is resolved before the WPF type of the same name because it lives in the
 * enclosing namespace.
 */
using System;
using System.Windows.Controls;

namespace Apl.Screen
{
    /// <summary>
    /// Entry stored in the ComboBox: the list displays NAME through ToString, and VALUE carries the
    /// number.
    /// </summary>
    public class ComboBoxItem
    {
        private string m_name = "";
        public string NAME
        {
            get { return(m_name); }
            set { m_name = value; }
        }

        private int m_value = 0;
        public int VALUE
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public override string ToString()
        {
            return(m_name);
        }
    }

    public class ComboBoxProperty
    {
        public static void SetComboBox(ComboBox combo,
                                                string[] name,
                                                int[] value,
                                                int selIdx)
        {
            try
            {
                
                combo.Items.Clear();

                ComboBoxItem comboItem;
                foreach (var s in name)
                {
                    comboItem = new ComboBoxItem();

                    // Items was cleared first, so Count equals the loop index; value must be at
                    // least as long as name, otherwise the out-of-range exception is logged and
                    // the list stays partly filled.
                    comboItem.NAME = name[combo.Items.Count];
                    comboItem.VALUE = value[combo.Items.Count];
                    combo.Items.Add(comboItem);
                }

                if (combo.Items.Count > 0)
                {
                    //! 選択アイテムを設定する
                    combo.SelectedIndex = selIdx;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns the selected NAME and writes its VALUE to value; with nothing selected the null
        /// cast throws, the error is logged, null is returned and value is left unchanged.
        /// </summary>
        public static string GetComboBoxItem(ComboBox combo, ref int value)
        {
            try
            {
                ComboBoxItem comboItem = (ComboBoxItem)combo.SelectedItem;

                value = comboItem.VALUE;

                return (combo.SelectedItem.ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }

            return (null);
        }
    }
}
