/*
 * Exercises EntityRepository through NoteRepository and the in-memory MemoryDbContext. The tests
 * cover key generation, read, update and delete, the filtering and paging of List, include paths
 * for list operations, ListTotal, ListRandom and calling repository methods by name. Most
 * repositories come from Filled, whose notes get keys from 10 upward in creation order. Several
 * tests also check the Calls record of the post-operation hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MemoryDatabase;
using PrileTor.CRUDS.Repository;
using PrileTor.ICRUDS;
using Xunit;

namespace PrileTor.Tests
{
    public class EntityRepositoryTests
    {
        /// <summary>
        /// Creates count notes named "note 0" up to "note {count-1}"; with keys starting at 10,
        /// Filled(3) holds ids 10, 11 and 12.
        /// </summary>
        private static NoteRepository Filled(int count, string relatedObjects = "", bool noTracking = false)
        {
            var repository = NoteRepository.Create(relatedObjects, noTracking);
            for (int i = 0; i < count; i++)
                repository.Create(new Note { Text = "note " + i });
            return repository;
        }

        [Fact]
        public void CreateGeneratesTheKeyStoresAndRunsPostCreate()
        {
            var repository = NoteRepository.Create();
            var created = repository.Create(new Note { Text = "first" });
            Assert.Equal(10, created.Id);
            Assert.Equal(new[] { "PostCreate" }, repository.Calls);
            Assert.Equal("first", repository.Read(10).Text);
        }

        [Fact]
        public void ReadConvertsTheIdAndGivesNullForAnUnknownOne()
        {
            var repository = Filled(2);
            // The id given as a string is converted, so "11" finds the second note, "note 1"; an
            // unknown id gives null, not an exception.
            Assert.Equal("note 1", repository.Read("11").Text);
            Assert.Null(repository.Read("99"));
        }

        [Fact]
        public void UpdateStoresADetachedCopyAndRunsPostUpdate()
        {
            var repository = Filled(1);
            // The note passed in is a new object carrying the stored key, not the object that was
            // stored.
            repository.Update(new Note { Id = 10, Text = "changed" });
            Assert.Equal("changed", repository.Read(10).Text);
            Assert.Contains("PostUpdate", repository.Calls);
        }

        [Fact]
        public void DeleteAttachesADetachedObjectAndRemovesIt()
        {
            var repository = Filled(2);
            var deleted = repository.Delete(new Note { Id = 10 });
            Assert.Equal(10, deleted.Id);
            Assert.Null(repository.Read(10));
            Assert.Single(repository.ListAll());
        }

        [Fact]
        public void ListFiltersSortsPagesAndRunsPostList()
        {
            var repository = Filled(5);
            repository.Create(new Note { Text = "other" });
            var page = repository.List(new SearchInput { keyword = "note", size = 2, page = 2 });
            // Ids 10 to 14 match "note", and 15 ("other") is filtered out; size 2 and page 2 skip
            // the first two matches, leaving 12 and 13.
            Assert.Equal(new[] { 12, 13 }, page.Select(n => n.Id));
            Assert.Contains("PostList", repository.Calls);
        }

        [Fact]
        public void ListWithoutASortOfItsOwnPagesInKeyOrder()
        {
            // A plain EntityRepository with explicit keys, stored as 5 and then 3.
            var repository = new EntityRepository<Note>(new MemoryDbContext(new Dictionary<Type, IList>(), typeof(Note)), "", false, false);
            repository.Create(new Note { Id = 5, Text = "five" });
            repository.Create(new Note { Id = 3, Text = "three" });
            // One row per page, page 1: the row with the lowest key, 3, comes first even though it
            // was stored second.
            Assert.Equal(new[] { 3 }, repository.List(new SearchInput { size = 1, page = 1 }).Select(n => n.Id));
        }

        /// <summary>
        /// Size null, size 0 and page 0 each make List skip paging and return all five notes.
        /// </summary>
        [Theory]
        [InlineData(null, 3)]
        [InlineData(0, 1)]
        [InlineData(2, 0)]
        public void ListReturnsEveryMatchWhenSizeOrPageIsMissingOrNotPositive(int? size, int? page)
        {
            Assert.Equal(5, Filled(5).List(new SearchInput { size = size, page = page }).Count);
        }

        [Fact]
        public void ListWithoutTrackingGivesTheSameRows()
        {
            // With tracking off, page 1 of size 2 still gives 10 and 11.
            Assert.Equal(new[] { 10, 11 }, Filled(3, noTracking: true).List(new SearchInput { size = 2, page = 1 }).Select(n => n.Id));
        }

        [Fact]
        public void IncludesWithAColonApplyOnlyToTheNamedListOperations()
        {
            // The names before the colon are the operations the path applies to; Missing names no
            // property, so ListAll and ListRandom throw, while List, which is not named, works.
            var repository = Filled(2, "ListAll,ListRandom:Missing");
            Assert.Equal(2, repository.List(new SearchInput()).Count);
            Assert.Throws<System.InvalidOperationException>(() => repository.ListAll());
            Assert.Throws<System.InvalidOperationException>(() => repository.ListRandom(new SearchInput { total = 1 }));
            var tagged = Filled(1, "list:Tags");
            Assert.Equal("a", tagged.Create(new Note { Text = "tagged", Tags = new List<Tag> { new Tag { Name = "a" } } }).Tags.Single().Name);
            Assert.Equal("a", tagged.List(new SearchInput { keyword = "tagged" }).Single().Tags.Single().Name);
        }

        [Fact]
        public void IncludesWithoutAColonApplyToEveryListOperation()
        {
            var repository = Filled(2, "Missing");
            // A path with no colon applies to List as well as to ListAll.
            Assert.Throws<System.InvalidOperationException>(() => repository.List(new SearchInput()));
            Assert.Throws<System.InvalidOperationException>(() => repository.ListAll());
            var tagged = Filled(1, "Tags");
            tagged.Create(new Note { Text = "tagged", Tags = new List<Tag> { new Tag { Name = "a" }, new Tag { Name = "b" } } });
            // ListAll's last note is the tagged one, and its tags come back in the order they were
            // created.
            Assert.Equal(new[] { "a", "b" }, tagged.ListAll().Last().Tags.Select(t => t.Name));
        }

        [Fact]
        public void ListTotalCountsWithTheFilterAndWithoutPaging()
        {
            var repository = Filled(5);
            repository.Create(new Note { Text = "other" });
            // Five notes match the keyword, and size and page do not cut the count down to 2.
            Assert.Equal(5, repository.ListTotal(new SearchInput { keyword = "note", size = 2, page = 1 }));
        }

        [Fact]
        public void ListRandomGivesUpToTotalDistinctRecords()
        {
            var repository = Filled(5);
            // total 3 of five rows gives three different ids; total 9, beyond the five rows, gives
            // all five.
            var picked = repository.ListRandom(new SearchInput { total = 3 });
            Assert.Equal(3, picked.Select(n => n.Id).Distinct().Count());
            Assert.Equal(5, repository.ListRandom(new SearchInput { total = 9 }).Count);
        }

        [Fact]
        public void MethodsByNameInvokeTheRepositorysOwnMethodsAndGiveNullForAnUnknownName()
        {
            var repository = Filled(3);
            var search = new SearchInput { keyword = "note 2" };
            // Count takes no argument and counts the three notes.
            Assert.Equal(3, repository.Method("Count"));
            Assert.Equal(3, repository.MethodObject(new SearchInput(), "ListTotal"));
            Assert.Equal("LOUD", repository.MethodContent(new Note { Text = "loud" }, "Shout").Text);
            Assert.Equal(new[] { 2, 1 }, repository.MethodContentList(new List<Note> { new Note { Id = 1 }, new Note { Id = 2 } }, "Reverse").Select(n => n.Id));
            // The keyword "note 2" matches only the third note, id 12.
            Assert.Equal(12, repository.MethodSearch(search, "First").Id);
            Assert.Equal(12, repository.MethodSearchList(search, "List").Single().Id);
            Assert.Equal(1, repository.MethodSearchObject(search, "ListTotal"));
            // A name the repository has no method for gives null instead of throwing.
            Assert.Null(repository.Method("Missing"));
            Assert.Null(repository.MethodSearchObject(search, "Missing"));
        }
    }
}
