/*
 * Contract for checking whether two file contents conflict and, as an enumerator, producing a
 * resolved content that is handed to a callback.
 */
using System;
using System.Collections;

public interface IConflictSolver
{
    bool HasConflict(string fileContent1, string fileContent2);

    IEnumerator SolveConflict(string fileContent1, string fileContent2, Action<string> onResult);
}
