using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace PurchaseManager.Tests
{
    // Runs a method of a window class on Linux. Entering a window type at all starts WPF's
    // PresentationCore, whose native part needs Windows, so even a static method or a call with no
    // instance fails there. This copies the method's own IL into a method that belongs to no window
    // and runs that, with a null window. It serves methods that use no state of their window.
    public static class WindowCode
    {
        static readonly Dictionary<short, OpCode> Codes = typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(f => (OpCode)f.GetValue(null)).ToDictionary(c => c.Value);

        public static object Run(string window, string name, params object[] args)
        {
            Type type = typeof(Utilities.PDFFunctions).Assembly.GetType(window);
            MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Single(m => m.Name == name && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(args.Select(a => a.GetType())));
            if (!method.IsStatic)
                args = new object[] { null }.Concat(args).ToArray();
            return Copy(method, new Dictionary<MethodInfo, DynamicMethod>()).Invoke(null, args);
        }

        // A call to another method of the same window goes to a copy of that method too.
        static DynamicMethod Copy(MethodInfo method, Dictionary<MethodInfo, DynamicMethod> copies)
        {
            IEnumerable<Type> parameters = method.GetParameters().Select(p => p.ParameterType);
            if (!method.IsStatic)
                parameters = new[] { typeof(object) }.Concat(parameters);
            var copy = new DynamicMethod(method.Name, method.ReturnType, parameters.ToArray(), typeof(WindowCode), true);
            copies.Add(method, copy);
            DynamicILInfo info = copy.GetDynamicILInfo();
            MethodBody body = method.GetMethodBody();

            var locals = SignatureHelper.GetLocalVarSigHelper();
            foreach (LocalVariableInfo local in body.LocalVariables)
                locals.AddArgument(local.LocalType, local.IsPinned);
            info.SetLocalSignature(locals.GetSignature());

            // The tokens in the IL name members in the program's module; each is swapped for a token
            // of the copy.
            byte[] il = body.GetILAsByteArray();
            Module module = method.Module;
            for (int i = 0; i < il.Length;)
            {
                OpCode code = il[i] == 0xFE ? Codes[(short)(0xFE00 | il[i + 1])] : Codes[il[i]];
                i += code.Size;
                int token = code.OperandType == OperandType.InlineNone || i + 4 > il.Length ? 0 : BitConverter.ToInt32(il, i);
                int copyToken = 0;
                switch (code.OperandType)
                {
                    case OperandType.InlineString:
                        copyToken = info.GetTokenFor(module.ResolveString(token));
                        break;
                    case OperandType.InlineMethod:
                        MethodBase target = module.ResolveMethod(token);
                        if (target.DeclaringType == method.DeclaringType && target is MethodInfo sibling && (code == OpCodes.Call || code == OpCodes.Callvirt))
                        {
                            il[i - 1] = (byte)OpCodes.Call.Value;
                            copyToken = info.GetTokenFor(copies.TryGetValue(sibling, out DynamicMethod known) ? known : Copy(sibling, copies));
                            break;
                        }
                        copyToken = target.DeclaringType.IsGenericType ? info.GetTokenFor(target.MethodHandle, target.DeclaringType.TypeHandle) : info.GetTokenFor(target.MethodHandle);
                        break;
                    case OperandType.InlineField:
                        FieldInfo field = module.ResolveField(token);
                        copyToken = field.DeclaringType.IsGenericType ? info.GetTokenFor(field.FieldHandle, field.DeclaringType.TypeHandle) : info.GetTokenFor(field.FieldHandle);
                        break;
                    case OperandType.InlineType:
                    case OperandType.InlineTok:
                        copyToken = info.GetTokenFor(module.ResolveType(token).TypeHandle);
                        break;
                }
                if (copyToken != 0)
                    BitConverter.GetBytes(copyToken).CopyTo(il, i);
                switch (code.OperandType)
                {
                    case OperandType.InlineNone: break;
                    case OperandType.ShortInlineBrTarget:
                    case OperandType.ShortInlineI:
                    case OperandType.ShortInlineVar: i += 1; break;
                    case OperandType.InlineVar: i += 2; break;
                    case OperandType.InlineI8:
                    case OperandType.InlineR: i += 8; break;
                    case OperandType.InlineSwitch: i += 4 + 4 * token; break;
                    default: i += 4; break;
                }
            }
            info.SetCode(il, body.MaxStackSize);

            // try/catch blocks, in the fat format of the method header's extra section
            if (body.ExceptionHandlingClauses.Count > 0)
            {
                var section = new List<byte> { 0x41 };
                section.AddRange(BitConverter.GetBytes(body.ExceptionHandlingClauses.Count * 24 + 4).Take(3));
                foreach (ExceptionHandlingClause clause in body.ExceptionHandlingClauses)
                {
                    int last = clause.Flags == ExceptionHandlingClauseOptions.Clause ? info.GetTokenFor(clause.CatchType.TypeHandle)
                             : clause.Flags == ExceptionHandlingClauseOptions.Filter ? clause.FilterOffset : 0;
                    foreach (int value in new[] { (int)clause.Flags, clause.TryOffset, clause.TryLength, clause.HandlerOffset, clause.HandlerLength, last })
                        section.AddRange(BitConverter.GetBytes(value));
                }
                info.SetExceptions(section.ToArray());
            }

            return copy;
        }
    }
}
