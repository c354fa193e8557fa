/*
 * Defines a Note and Tag model and a NoteRepository built on EntityRepository over an in-memory
 * context. The repository overrides key generation, key conversion, filtering, sorting and the
 * post-create, post-update and post-list hooks. Each hook records its name in Calls, so a test can
 * check which hooks ran. A few public helpers count, transform or pick notes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using MemoryDatabase;
using PrileTor.CRUDS.Repository;
using PrileTor.ICRUDS;

namespace PrileTor.Tests
{
    [DataContract]
    public class Note
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string Text { get; set; }
        /// <summary>
        /// Tags has no DataMember attribute, unlike Id and Text.
        /// </summary>
        public List<Tag> Tags { get; set; }
    }

    public class Tag
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A caller's repository: keys from 10 up, ids given as text, filtered by keyword, sorted by Id.
    /// </summary>
    public class NoteRepository : EntityRepository<Note>
    {
        /// <summary>
        /// Names of the post hooks in the order they ran.
        /// </summary>
        public List<string> Calls = new List<string>();

        public NoteRepository(MemoryDbContext context, string relatedObjects = "", bool noTracking = false)
            : base(context, relatedObjects, false, noTracking)
        {
        }

        public static NoteRepository Create(string relatedObjects = "", bool noTracking = false)
        {
            // Creates its own context with an empty type-to-list map and registers only the Note
            // type.
            return new NoteRepository(new MemoryDbContext(new Dictionary<Type, IList>(), typeof(Note)), relatedObjects, noTracking);
        }

        protected override Note GenerateNewKey(Note contentObject)
        {
            // The key is 10 plus the number of stored notes. With an empty set the first note gets
            // 10, and the next gets 11 once the first is stored.
            contentObject.Id = 10 + entitySet.Count();
            return contentObject;
        }

        protected override object GetTypedKey(object key)
        {
            // Keys can arrive as text: "12" becomes the int 12. Text that is not a number makes
            // Convert.ToInt32 throw.
            return Convert.ToInt32(key);
        }

        protected override IQueryable<Note> QueryListRecords(IQueryable<Note> query, SearchInput queryObject)
        {
            // A null or empty keyword returns the query unchanged. Otherwise only notes whose Text
            // contains the keyword are kept, using a case-sensitive match.
            return string.IsNullOrEmpty(queryObject.keyword) ? query : query.Where(n => n.Text.Contains(queryObject.keyword));
        }

        protected override IOrderedQueryable<Note> SortListRecords(IQueryable<Note> query, SearchInput queryObject)
        {
            // Ignores the sort fields in the SearchInput and always orders by Id, ascending.
            return query.OrderBy(n => n.Id);
        }

        protected override Note PostCreate(Note contentObject) { Calls.Add("PostCreate"); return contentObject; }
        protected override Note PostUpdate(Note contentObject) { Calls.Add("PostUpdate"); return contentObject; }
        protected override List<Note> PostList(List<Note> contentsList) { Calls.Add("PostList"); return contentsList; }

        public int Count() { return entitySet.Count(); }
        /// <summary>
        /// Upper-cases the given note's Text in place and returns the same object.
        /// </summary>
        public Note Shout(Note note) { note.Text = note.Text.ToUpper(); return note; }
        /// <summary>
        /// List.Reverse reverses the list in place, so the caller's list is changed and then
        /// returned.
        /// </summary>
        public List<Note> Reverse(List<Note> notes) { notes.Reverse(); return notes; }
        /// <summary>
        /// Runs the repository's List with the given input and returns null when nothing matches.
        /// </summary>
        public Note First(SearchInput input) { return List(input).FirstOrDefault(); }
    }
}
