/*
 * A model error whose message is a format string filled in by String.Format with the given
 * arguments.
 */
using System;

namespace CyvoVia.Gourmania.Model
{
  public class ModelException : Exception
  {
    public ModelException()
    {
    }

    public ModelException(string pMessage, params object[] pArguments)
      : base(String.Format(pMessage, pArguments))
    {
    }
  }
}
