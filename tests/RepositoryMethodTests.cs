using System.Collections.Generic;
using PrileTor.CRUDS.Repository;
using PrileTor.ICRUDS;
using Xunit;

namespace PrileTor.Tests
{
    public class Note
    {
        public int Id { get; set; }
        public string Text { get; set; }
    }

    public class NamedNoteRepository : CRUDLMRepository<Note>
    {
        public int Count() { return 3; }
        public int CountOf(SearchInput input) { return input.size.Value * 2; }
    }

    public class RepositoryMethodTests
    {
        [Fact]
        public void MethodsByNameReachTheSubclassAndGiveNullForAnUnknownName()
        {
            var repository = new NamedNoteRepository();
            Assert.Equal(3, repository.Method("Count"));
            Assert.Equal(10, repository.MethodSearchObject(new SearchInput { size = 5 }, "CountOf"));
            Assert.Null(repository.Method("Missing"));
            Assert.Null(repository.MethodSearchObject(new SearchInput(), "Missing"));
        }
    }
}
