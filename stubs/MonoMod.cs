// Stand-in for MonoMod's IL cursor, working on a method body as Mono.Cecil holds it.
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

namespace MonoMod.Cil
{
    public class ILContext
    {
        public delegate void Manipulator(ILContext il);

        public ILContext(MethodDefinition method)
        {
            Body = method.Body;
            // ldloc.2, ldloc.s 2 and ldloc 2 all become ldloc 2.
            Body.SimplifyMacros();
        }

        public MethodBody Body { get; }
    }

    public class ILCursor
    {
        readonly MethodBody body;

        public ILCursor(ILContext il)
        {
            body = il.Body;
        }

        public int Index { get; set; }

        public Instruction Next => body.Instructions.ElementAtOrDefault(Index);

        public void GotoNext(params Func<Instruction, bool>[] predicates)
        {
            for (int i = Index; i + predicates.Length <= body.Instructions.Count; i++)
            {
                if (Enumerable.Range(0, predicates.Length).All(n => predicates[n](body.Instructions[i + n])))
                {
                    Index = i;
                    return;
                }
            }
            throw new KeyNotFoundException(body.Method.FullName);
        }

        public void Remove()
        {
            body.Instructions.RemoveAt(Index);
        }

        public void Emit(OpCode opCode)
        {
            Insert(Instruction.Create(opCode));
        }

        public void Emit(OpCode opCode, float value)
        {
            Insert(Instruction.Create(opCode, value));
        }

        public void Emit(OpCode opCode, int value)
        {
            Insert(opCode.OperandType == OperandType.InlineVar ? Instruction.Create(opCode, body.Variables[value]) : Instruction.Create(opCode, value));
        }

        void Insert(Instruction instruction)
        {
            body.Instructions.Insert(Index++, instruction);
        }
    }

    public static class InstructionMatches
    {
        /// <summary>
        /// Only the long ldloc form matches, which works because the ILContext constructor
        /// simplified the body's macros; MonoMod's MatchLdloc also accepts ldloc.0 to ldloc.3 and
        /// ldloc.s.
        /// </summary>
        public static bool MatchLdloc(this Instruction instruction, int index) => instruction.OpCode == OpCodes.Ldloc && ((VariableDefinition)instruction.Operand).Index == index;

        public static bool MatchLdarg(this Instruction instruction, int index) => instruction.OpCode == OpCodes.Ldarg && ((ParameterDefinition)instruction.Operand).Sequence == index;

        public static bool MatchConvR4(this Instruction instruction) => instruction.OpCode == OpCodes.Conv_R4;

        public static bool MatchMul(this Instruction instruction) => instruction.OpCode == OpCodes.Mul;

        public static bool MatchLdcR4(this Instruction instruction, float value) => instruction.OpCode == OpCodes.Ldc_R4 && (float)instruction.Operand == value;

        public static bool MatchCallvirt<T>(this Instruction instruction, string name) => instruction.OpCode == OpCodes.Callvirt && instruction.Operand is MethodReference method && method.Name == name && method.DeclaringType.FullName == typeof(T).FullName;
    }
}
