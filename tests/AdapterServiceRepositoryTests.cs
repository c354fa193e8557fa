/*
 * Checks that both AdapterServiceRepository base classes, the one in PrileTor.CRUDS and the one in
 * PrileTor.CRUDS.Repository, pass each call to their EntityRepository of Note and map the results
 * back to NoteCard. NoteCard is the adapter shape, with Number and Title standing for Note's Id
 * and Text. The two service classes are identical apart from their base class, and a theory runs
 * the same calls through each of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrileTor.CRUDS.Repository;
using PrileTor.ICRUDS;
using Xunit;

namespace PrileTor.Tests
{
    public class NoteCard
    {
        public int Number { get; set; }
        public string Title { get; set; }

        public static NoteCard Of(Note note)
        {
            // Null maps to null, so a Read of a deleted key comes back null instead of failing in
            // the mapping.
            return note == null ? null : new NoteCard { Number = note.Id, Title = note.Text };
        }

        public Note ToNote()
        {
            return new Note { Id = Number, Text = Title };
        }
    }

    public class RootCardService : PrileTor.CRUDS.AdapterServiceRepository<NoteCard, Note>
    {
        /// <summary>
        /// Made once per service instance and returned by every GetRepository call.
        /// </summary>
        private readonly NoteRepository repository = NoteRepository.Create();
        protected override EntityRepository<Note> GetRepository() { return repository; }
        protected override Note GetEFEntity(NoteCard contentObject) { return contentObject.ToNote(); }
        protected override NoteCard GetAdapterEntity(Note contentObject) { return NoteCard.Of(contentObject); }
        protected override List<Note> GetEFList(List<NoteCard> list) { return list.Select(c => c.ToNote()).ToList(); }
        protected override List<NoteCard> GetAdapterList(List<Note> list) { return list.Select(NoteCard.Of).ToList(); }
    }

    public class CardService : PrileTor.CRUDS.Repository.AdapterServiceRepository<NoteCard, Note>
    {
        private readonly NoteRepository repository = NoteRepository.Create();
        protected override EntityRepository<Note> GetRepository() { return repository; }
        protected override Note GetEFEntity(NoteCard contentObject) { return contentObject.ToNote(); }
        protected override NoteCard GetAdapterEntity(Note contentObject) { return NoteCard.Of(contentObject); }
        protected override List<Note> GetEFList(List<NoteCard> list) { return list.Select(c => c.ToNote()).ToList(); }
        protected override List<NoteCard> GetAdapterList(List<Note> list) { return list.Select(NoteCard.Of).ToList(); }
    }

    public class AdapterServiceRepositoryTests
    {
        [Theory]
        [InlineData(typeof(RootCardService))]
        [InlineData(typeof(CardService))]
        public void CallsComeBackMappedFromTheRepositoryGiven(Type serviceType)
        {
            // dynamic lets the one test body call either service class by its member names.
            dynamic service = Activator.CreateInstance(serviceType);
            // The test expects the first generated key to be 10, so the second card, "b", gets 11.
            Assert.Equal(10, service.Create(new NoteCard { Title = "a" }).Number);
            service.Create(new NoteCard { Title = "b" });
            Assert.Equal("a", service.Read(10).Title);
            Assert.Equal("A", service.Update(new NoteCard { Number = 10, Title = "A" }).Title);
            // The renamed card 10 shows in the list ahead of card 11.
            Assert.Equal(new[] { "A", "b" }, ((List<NoteCard>)service.List(new SearchInput())).Select(c => c.Title));
            Assert.Equal(2, service.Method("Count"));
            Assert.Equal(2, service.MethodObject(new SearchInput(), "ListTotal"));
            Assert.Equal("LOUD", service.MethodContent(new NoteCard { Title = "loud" }, "Shout").Title);
            Assert.Equal(new[] { 2, 1 }, ((List<NoteCard>)service.MethodContentList(new List<NoteCard> { new NoteCard { Number = 1 }, new NoteCard { Number = 2 } }, "Reverse")).Select(c => c.Number));
            // The keyword "b" matches only the second card, whose Number is 11.
            Assert.Equal(11, service.MethodSearch(new SearchInput { keyword = "b" }, "First").Number);
            Assert.Equal(11, ((List<NoteCard>)service.MethodSearchList(new SearchInput { keyword = "b" }, "List")).Single().Number);
            Assert.Equal(1, service.MethodSearchObject(new SearchInput { keyword = "b" }, "ListTotal"));
            // Delete gets a card carrying only the number and returns the removed card; the read
            // that follows gives null.
            Assert.Equal(10, service.Delete(new NoteCard { Number = 10 }).Number);
            Assert.Null(service.Read(10));
        }
    }
}
