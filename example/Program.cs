/*
 * Runs one action from the command line. It asks the action factory for an action built from a
 * type id and a template file, executes it, and turns the outcome into an exit code: 2 for wrong
 * usage, 1 for an unknown type, 0 after sending.
 */
using System;
using Mivolix.Action;

namespace Mivolix.Example
{
    /// <summary>
    /// バックエンドの代わりにメール転送アクションを作成して実行する例。
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// タイプIdとテンプレートファイルからアクションを作成し、実行する。
        /// </summary>
        /// <param name="args">タイプIdとテンプレートファイルのパス</param>
        /// <returns>終了コード</returns>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Example <type id> <template file>");
                return 2;
            }

            IActionFactory factory = new ActionFactory();
            // The Guid constructor throws on a malformed id. A null result means the factory has
            // no action for that id.
            IAction action = factory.Create(new Guid(args[0]), args[1]);
            if (action == null)
            {
                Console.Error.WriteLine("Unsupported action type id: " + args[0]);
                return 1;
            }

            action.Execute();
            Console.WriteLine("The mail of " + args[1] + " went out.");
            return 0;
        }
    }
}
