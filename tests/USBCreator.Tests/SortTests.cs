using System.Collections.ObjectModel;
using System.Collections.Specialized;
using USBCreator.Helpers;
using Xunit;

namespace USBCreator.Tests
{
    public class SortTests
    {
        [Fact]
        public void SortReordersTheCollectionInPlace()
        {
            ObservableCollection<string> voices = new ObservableCollection<string> { "Swedish Alva", "Danish Ida", "Italian Paolo", "Dutch (Netherlands) Claire" };
            bool onlyMoves = true;
            // Sort must raise only Move notifications. A Reset or a Remove/Add pair would disturb
            // views bound to the collection.
            voices.CollectionChanged += (sender, e) => onlyMoves &= e.Action == NotifyCollectionChangedAction.Move;

            voices.Sort(name => name);

            Assert.Equal(new[] { "Danish Ida", "Dutch (Netherlands) Claire", "Italian Paolo", "Swedish Alva" }, voices);
            Assert.True(onlyMoves);
        }
    }
}
