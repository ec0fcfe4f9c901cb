/*
 * Shows a row of temperature elements, one per index, and updates them directly rather than
 * through data binding. CreateElements must run first: it rebuilds the items, keeps the index
 * order and maps each index to its own element. UpdateElements then walks a value array in that
 * same order and sets each element's Temperature on the dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Gen2UI
{
    public class RTDArrayDisplay : ItemsControl
    {
        static RTDArrayDisplay()
        {
            // Makes the control use the theme style keyed by its own type instead of the
            // ItemsControl style.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(RTDArrayDisplay),
                new FrameworkPropertyMetadata(typeof(RTDArrayDisplay)));
        }

        /// <summary>
        /// Order matters: position i here receives the i-th value passed to UpdateElements.
        /// </summary>
        List<int> indexes;

        //to save time don't use data binding for display..
        Dictionary<int, RTDArrayElementDisplay> indexMapping = new Dictionary<int, RTDArrayElementDisplay>();
        public RTDArrayDisplay()
        {
        }

        protected override System.Windows.DependencyObject
            GetContainerForItemOverride()
        {
            // Used only for items that are not already UI elements; the elements added in
            // CreateElements act as their own containers.
            return new RTDArrayElementDisplay();
        }

        private bool created = false;
        public void CreateElements(List<int> elementIndexes)
        {
            this.Items.Clear();
            indexMapping.Clear();

            //save index list for update..
            indexes = new List<int>();
            indexes.AddRange(elementIndexes);

            foreach (int index in elementIndexes)
            {
                RTDArrayElementDisplay elementDisplay = new RTDArrayElementDisplay();
                elementDisplay.Index = index;
                // Dictionary.Add throws on a repeated key, so the list must hold distinct indexes.
                indexMapping.Add(index, elementDisplay);
                this.Items.Add(elementDisplay);
            }
            created = true;
        }

        public void UpdateElements(double[] newValues)
        {
            this.Dispatcher.BeginInvokeIfNecessary(
            () =>
            {
                // Updates that arrive before CreateElements has run are ignored.
                if (indexMapping != null && newValues != null && created)
                {
                    for (int i = 0; i < newValues.Length; i++)
                    {
                        // Example: indexes [3, 7] and values [20.5, 21.0] set element 3 to 20.5
                        // and element 7 to 21.0. A value array longer than the index list makes
                        // indexes[i] throw.
                        indexMapping[indexes[i]].Temperature = newValues[i];
                    }
                }
            }
            );
        }
    }
}
