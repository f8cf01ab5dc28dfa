/*
 * Keeps all programs as one JSON list under the key "Programs", sorted by ProgramID on every
 * write. Each read deserializes a fresh list, so changing the returned objects saves nothing until
 * SaveProgram or SavePrograms is called.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Core.BusinessLayer.DataStructures;

namespace Foundation.Core.BusinessLayer.DBManager
{
    public interface IProgramManager
    {
        Program GetProgram(int programId);
        List<Program> GetPrograms();
        void SaveProgram(Program program);
        void SavePrograms(IList<Program> programs);
        void DeleteAllPrograms();
    }

    /// <summary>
    /// The hearing aids' programs, kept in the foundation store by ProgramID.
    /// </summary>
    public class ProgramManager : IProgramManager
    {
        private const string Key = "Programs";
        private readonly FoundationDataBase _dataBase;

        public ProgramManager(FoundationDataBase dataBase)
        {
            _dataBase = dataBase;
        }

        public Program GetProgram(int programId)
        {
            // Returns null when no stored program has that ProgramID.
            return GetPrograms().FirstOrDefault(p => p.ProgramID == programId);
        }

        public List<Program> GetPrograms()
        {
            return _dataBase.Get(Key, new List<Program>());
        }

        public void SaveProgram(Program program)
        {
            var programs = GetPrograms();
            // Replaces any entry with the same ProgramID instead of adding a duplicate. For
            // example, with stored IDs 0 and 2, saving 1 gives 0, 1, 2, and saving 2 again still
            // leaves three entries.
            programs.RemoveAll(p => p.ProgramID == program.ProgramID);
            programs.Add(program);
            _dataBase.Set(Key, programs.OrderBy(p => p.ProgramID).ToList());
        }

        public void SavePrograms(IList<Program> programs)
        {
            // Replaces the whole stored list; duplicate ProgramIDs in the input are kept.
            _dataBase.Set(Key, programs.OrderBy(p => p.ProgramID).ToList());
        }

        public void DeleteAllPrograms()
        {
            _dataBase.Remove(Key);
        }
    }
}
