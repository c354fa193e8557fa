/*
 * Builds a note repository and a card adapter on the standard repository base classes over an
 * in-memory context. The tests check create, read, update, delete, paging, keyword filtering,
 * related-object includes, random listing and calls by method name. StandardNoteRepository fills
 * in the base's hooks for key conversion, keyword filtering and sorting, and StandardCardService
 * maps NoteCard to Note and back around the same operations. Each repository gets its own
 * dictionary of tables, so tests share no rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MemoryDatabase;
using PrileTor.CRUDS.Repository.Standard;
using PrileTor.ICRUDS.Standard;
using Xunit;

namespace PrileTor.Tests
{
    /// <summary>
    /// A caller's repository on 002's Repository/Standard: ids given as text, filtered by keyword, sorted by Id.
    /// </summary>
    public class StandardNoteRepository : EntityRepository<Note>
    {
        /// <summary>
        /// In the tests, "Tags" loads tags when listing and "Missing" makes List throw.
        /// "ListAll:Missing" makes only ListAll throw, so a method name before a colon limits the
        /// include to that list method.
        /// </summary>
        public StandardNoteRepository(string relatedObjects = "")
            : base(new MemoryDbContext(new Dictionary<Type, IList>(), typeof(Note)), relatedObjects)
        {
        }

        protected override object GetTypedKey(object key)
        {
            // Converting to int lets Read("2") and Read(2) find the same note; "9" converts fine
            // and yields null because no row has that key.
            return Convert.ToInt32(key);
        }

        protected override IQueryable<Note> QueryListRecords(IQueryable<Note> query, SearchInput queryObject)
        {
            // A null or empty keyword leaves the query unfiltered; otherwise only notes whose Text
            // contains the keyword remain, so "other" drops out of a "note" search.
            return string.IsNullOrEmpty(queryObject.keyword) ? query : query.Where(n => n.Text.Contains(queryObject.keyword));
        }

        protected override IOrderedQueryable<Note> SortListRecords(IQueryable<Note> query, SearchInput queryObject)
        {
            // A fixed Id order makes pages predictable: with notes 1 to 5 matching, size 2 and
            // page 2 yield ids 3 and 4.
            return query.OrderBy(n => n.Id);
        }

        /// <summary>
        /// Count and Shout are reached by name through Method and MethodContent in the tests below.
        /// </summary>
        public int Count() { return entitySet.Count(); }
        public Note Shout(Note note) { note.Text = note.Text.ToUpper(); return note; }
    }

    public class StandardCardService : AdapterServiceRepository<NoteCard, Note>
    {
        /// <summary>
        /// The adapter keeps one repository for its lifetime, so ids carry on across its calls.
        /// </summary>
        private readonly StandardNoteRepository repository = new StandardNoteRepository();
        protected override EntityRepository<Note> GetRepository() { return repository; }
        protected override Note GetEFEntity(NoteCard contentObject) { return contentObject.ToNote(); }
        protected override NoteCard GetAdapterEntity(Note contentObject) { return NoteCard.Of(contentObject); }
        protected override List<NoteCard> GetAdapterList(List<Note> list) { return list.Select(NoteCard.Of).ToList(); }
    }

    public class StandardRepositoryTests
    {
        private static StandardNoteRepository Filled(int count, string relatedObjects = "")
        {
            var repository = new StandardNoteRepository(relatedObjects);
            for (int i = 0; i < count; i++)
                repository.Create(new Note { Text = "note " + i });
            return repository;
        }

        [Fact]
        public void CrudOnTheStandardEntityRepository()
        {
            var repository = Filled(2);
            Assert.Equal("note 1", repository.Read("2").Text);
            Assert.Null(repository.Read("9"));
            repository.Update(new Note { Id = 2, Text = "changed" });
            Assert.Equal("changed", repository.Read(2).Text);
            // Delete answers the removed note, found by Id alone.
            Assert.Equal(1, repository.Delete(new Note { Id = 1 }).Id);
            Assert.Equal(new[] { 2 }, repository.ListAll().Select(n => n.Id));
        }

        [Fact]
        public void ListPagesFiltersAndIncludesAndTheOtherListsFollow()
        {
            var repository = Filled(5, "ListAll:Missing");
            repository.Create(new Note { Text = "other" });
            // Six notes exist but only five contain "note"; page 2 of size 2 in Id order gives 3
            // and 4.
            Assert.Equal(new[] { 3, 4 }, repository.List(new SearchInput { keyword = "note", size = 2, page = 2 }).Select(n => n.Id));
            // With no page given, all six come back even though size is 2.
            Assert.Equal(6, repository.List(new SearchInput { size = 2 }).Count);
            // ListTotal counts every match regardless of size and page.
            Assert.Equal(5, repository.ListTotal(new SearchInput { keyword = "note", size = 2, page = 1 }));
            // Asking for a total of three random notes yields three distinct ids.
            Assert.Equal(3, repository.ListRandom(new SearchInput { total = 3 }).Select(n => n.Id).Distinct().Count());
            Assert.Throws<InvalidOperationException>(() => repository.ListAll());
            Assert.Throws<InvalidOperationException>(() => Filled(1, "Missing").List(new SearchInput()));
            var tagged = Filled(0, "Tags");
            tagged.Create(new Note { Text = "tagged", Tags = new List<Tag> { new Tag { Name = "a" } } });
            Assert.Equal("a", tagged.ListAll().Single().Tags.Single().Name);
        }

        [Fact]
        public void ListWithoutASortOfItsOwnPagesInKeyOrder()
        {
            // The bare base class still pages in key order: Id 3 comes first although Id 5 was
            // created first.
            var repository = new EntityRepository<Note>(new MemoryDbContext(new Dictionary<Type, IList>(), typeof(Note)));
            repository.Create(new Note { Id = 5, Text = "five" });
            repository.Create(new Note { Id = 3, Text = "three" });
            Assert.Equal(new[] { 3 }, repository.List(new SearchInput { size = 1, page = 1 }).Select(n => n.Id));
        }

        [Fact]
        public void MethodsByNameAndNullForAnUnknownName()
        {
            var repository = Filled(3);
            Assert.Equal(3, repository.Method("Count"));
            Assert.Equal(3, repository.MethodSearchObject(new SearchInput(), "ListTotal"));
            Assert.Equal("LOUD", repository.MethodContent(new Note { Text = "loud" }, "Shout").Text);
            Assert.Equal(2, repository.MethodSearchList(new SearchInput { size = 2, page = 1 }, "List").Count);
            // An unknown method name answers null rather than throwing.
            Assert.Null(repository.Method("Missing"));
        }

        [Fact]
        public void TheStandardAdapterMapsCallsOntoTheRepositoryGiven()
        {
            var service = new StandardCardService();
            // The first stored note comes back as a card numbered 1, and that number is used to
            // read and delete it.
            Assert.Equal(1, service.Create(new NoteCard { Title = "a" }).Number);
            Assert.Equal("a", service.Read(1).Title);
            Assert.Equal("A", service.Update(new NoteCard { Number = 1, Title = "A" }).Title);
            Assert.Equal(new[] { "A" }, service.List(new SearchInput()).Select(c => c.Title));
            // The result comes back as a card, so Shout's upper-casing shows in Title.
            Assert.Equal("LOUD", service.MethodContent(new NoteCard { Title = "loud" }, "Shout").Title);
            Assert.Equal(1, service.MethodSearchObject(new SearchInput(), "ListTotal"));
            Assert.Equal(new[] { 1 }, service.MethodSearchList(new SearchInput(), "List").Select(c => c.Number));
            Assert.Equal(1, service.Delete(new NoteCard { Number = 1 }).Number);
        }
    }
}
