/*
 * Evaluates and differentiates symbolic expression trees built from MItem nodes. AtomEvaluation is
 * the recursive core. It first offers a node to the enabled symbolic-evaluation plugins, then
 * sends operators to operationItemBody and functions to funcItemBody. Those evaluate the arguments
 * first, fold the cases they know (exact trigonometric values, logarithm rules, matrix helpers,
 * comparisons) and leave anything else as an unevaluated node. SimplifyEx and DifferentiateEx
 * share a prepare, decompose, evaluate and compose pipeline, and DifferentiateEx runs
 * differentiationItem before composing. Sign and inverse are flags on each node, so most helpers
 * work on the unsigned content and reapply the flags, and lazily built static constants and the
 * plugin list are shared by all calls.
 */
using System;
using System.Collections.Generic;
using TalviMex.Manager;

namespace TalviMex.Math.Symbolic {
  /// <summary>
  /// Every member is static, so the only state is the lazily filled caches declared in this class.
  /// </summary>
  public class Expression {
    #region Expression operation methods

    /// <summary>
    /// Constants used by the trigonometric tables, each built on first access through its property
    /// and then shared by every later call. Code that sets Negative or Inverse on a result must not
    /// hand out one of these instances directly, or every later user would see the change.
    /// </summary>
    static MItem halfTurn;
    static MItem one;
    static MItem half;
    static MItem halfSqrt2;
    static MItem halfSqrt3;
    static MItem sqrt3;
    static MItem invSqrt3;

    /// <summary>
    /// Inverts b and returns a raised to the resulting power, i.e. the root of a with index b
    /// </summary>
    static MItem rootItem(MItem a, MItem b) {
      // The flag is flipped on b itself, so b must be a fresh item; passing a shared constant
      // would change it for every later user. For rootItem(3, 2) the exponent 2 becomes 1/2 and
      // the node built is 3^(1/2).
      b.Inverse = !b.Inverse;
      return MItem.Create(new MItem[] { a, b }, Operators.Exponentiation, TermType.Operator, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// If necessary, apply built-in trigonometric formulae
    /// </summary>
    static MItem funcItemSin(MItem x) {
      MItem res = null;
      // First stage: the argument is a single-argument function, and sine of an inverse
      // trigonometric function is rewritten algebraically. For example, sin(arccos u) becomes (1 -
      // u^2)^(1/2) and sin(arctg u) becomes u/(1 + u^2)^(1/2); an inverted function such as
      // 1/arcsin u is left alone.
      if (x.Type == TermType.Function && x.Items.Length == 1) {
        if (!x.Inverse) {
          if (x.Text == Functions.Arcsin) {
            res = x[0];
          } else if (x.Text == Functions.Arccos) {
            res = rootItem(1 - (x[0]^2), 2d);
          } else if (x.Text == Functions.Arctg) {
            res = x[0] / rootItem(1 + (x[0]^2), 2d);
          } else if (x.Text == Functions.Arcctg) {
            res = 1 / rootItem(1 + (x[0]^2), 2d);
          }
        }
      } else {
        // Second stage: the unsigned form of x is matched against multiples of HalfTurn by
        // subtracting and testing for Constants.Zero. Only angles whose difference folds to
        // exactly zero hit the table; the sign is restored after the table.
        MItem xr = x.GetItemWithOptions(true, false);
        if (xr == Constants.Zero) {
          res = new MItem("0");
        } else if (xr - HalfTurn/6d == Constants.Zero) {
          res = new MItem("1") / 2d;
        } else if (xr - HalfTurn/4d == Constants.Zero) {
          res = 1 / rootItem(new MItem("2"), 2d);
        } else if (xr - HalfTurn/3d == Constants.Zero) {
          res = rootItem(new MItem("3"), 2d) / 2d;
        } else if (xr - HalfTurn/2d == Constants.Zero) {
          // Sine peaks at HalfTurn/2. The rows for 2/3, 3/4 and 5/6 of HalfTurn repeat the values
          // for 1/3, 1/4 and 1/6, because the table is symmetric about this row.
          res = 1d;
        } else if (xr - 2*HalfTurn/3d == Constants.Zero) {
          res = rootItem(new MItem("3"), 2d) / 2d;
        } else if (xr - 3*HalfTurn/4d == Constants.Zero) {
          res = 1 / rootItem(new MItem("2"), 2d);
        } else if (xr - 5*HalfTurn/6d == Constants.Zero) {
          res = new MItem("1") / 2d;
        } else if (xr - HalfTurn == Constants.Zero) {
          res = new MItem("0");
        }
      }
      // With no rewrite, the result is a plain sin node, and sinItem moves any sign outside it.
      // After a table hit the value came from the unsigned magnitude, so the sign of x is
      // reapplied because sine is odd: sin(-30) gives -1/2.
      if (res == null) {
        res = sinItem(x);
      } else if (x.Negative) {
        res.Negative = !res.Negative;
      }
      return res;
    }

    /// <summary>
    /// If necessary, apply built-in trigonometric formulae
    /// </summary>
    static MItem funcItemCos(MItem x) {
      MItem res = null;
      // Same two stages as funcItemSin with the cosine identities: cos(arcsin u) = (1 -
      // u^2)^(1/2), cos(arctg u) = 1/(1 + u^2)^(1/2) and cos(arcctg u) = u/(1 + u^2)^(1/2).
      if (x.Type == TermType.Function && x.Items.Length == 1) {
        if (!x.Inverse) {
          if (x.Text == Functions.Arccos) {
            res = x[0];
          } else if (x.Text == Functions.Arcsin) {
            res = rootItem(1 - (x[0]^2), 2d);
          } else if (x.Text == Functions.Arctg) {
            res = 1 / rootItem(1 + (x[0]^2), 2d);
          } else if (x.Text == Functions.Arcctg) {
            res = x[0] / rootItem(1 + (x[0]^2), 2d);
          }
        }
      } else {
        // The table runs from 0 to HalfTurn, and values turn negative past HalfTurn/2:
        // 2*HalfTurn/3, which is 120 with HalfTurn at 180, gives -1/2.
        MItem xr = x.GetItemWithOptions(true, false);
        if (xr == Constants.Zero) {
          res = new MItem("1");
        } else if (xr - HalfTurn/6d == Constants.Zero) {
          res = rootItem(new MItem("3"), 2d) / 2d;
        } else if (xr - HalfTurn/4d == Constants.Zero) {
          res = 1 / rootItem(2d, 2d);
        } else if (xr - HalfTurn/3d == Constants.Zero) {
          res = new MItem("1") / 2d;
        } else if (xr - HalfTurn/2d == Constants.Zero) {
          res = 0d;
        } else if (xr - 2*HalfTurn/3d == Constants.Zero) {
          res = -new MItem("1") / 2d;
        } else if (xr - 3*HalfTurn/4d == Constants.Zero) {
          res = -1 / rootItem(new MItem("2"), 2d);
        } else if (xr - 5*HalfTurn/6d == Constants.Zero) {
          res = -rootItem(new MItem("3"), 2d) / 2d;
        } else if (xr - HalfTurn == Constants.Zero) {
          res = -new MItem("1");
        }
      }
      // Unlike sine, no sign is reapplied after a table hit, because cosine is even: cos(-60) and
      // cos(60) both give 1/2. cosItem likewise drops the sign of its argument.
      if (res == null) {
        res = cosItem(x);
      }
      return res;
    }

    /// <summary>
    /// If necessary, apply built-in trigonometric formulae
    /// </summary>
    static MItem funcItemTan(MItem x) {
      MItem res = null;
      // Tangent of an inverse function: tg(arctg u) = u, tg(arcctg u) = 1/u, tg(arcsin u) = u/(1 -
      // u^2)^(1/2) and tg(arccos u) = (1 - u^2)^(1/2)/u.
      if (x.Type == TermType.Function && x.Items.Length == 1) {
        if (!x.Inverse) {
          if (x.Text == Functions.Arctg) {
            res = x[0];
          } else if (x.Text == Functions.Arcctg) {
            res = 1 / x[0];
          } else if (x.Text == Functions.Arcsin) {
            res = x[0] / rootItem(1 - (x[0]^2), 2d);
          } else if (x.Text == Functions.Arccos) {
            res = rootItem(1 - (x[0]^2), 2d) / x[0];
          }
        }
      } else {
        MItem xr = x.GetItemWithOptions(true, false);
        if (xr == Constants.Zero) {
          res = new MItem("0");
        } else if (xr - HalfTurn/6d == Constants.Zero) {
          res = new MItem("1") / rootItem(new MItem("3"), 2d);
        } else if (xr - HalfTurn/4d == Constants.Zero) {
          res = new MItem("1");
        } else if (xr - HalfTurn/3d == Constants.Zero) {
          res = rootItem(new MItem("3"), 2d);
        } else if (xr - HalfTurn/2d == Constants.Zero) {
          // Tangent has no value at HalfTurn/2, so this row raises an EvaluationException instead
          // of returning an unevaluated tg node.
          throw new EvaluationException(Errors.ResultIsAboveMaxAllowedPositiveNumber);
        } else if (xr - 2*HalfTurn/3d == Constants.Zero) {
          res = -rootItem(new MItem("3"), 2d);
        } else if (xr - 3*HalfTurn/4d == Constants.Zero) {
          res = -new MItem("1");
        } else if (xr - 5*HalfTurn/6d == Constants.Zero) {
          res = -new MItem("1") / rootItem(new MItem("3"), 2d);
        } else if (xr - HalfTurn == Constants.Zero) {
          res = new MItem("0");
        }
      }
      // Tangent is odd, so a table result computed on the magnitude takes the sign of x: tg(-45)
      // gives -1.
      if (res == null) {
        res = tgItem(x);
      } else if (x.Negative) {
        res.Negative = !res.Negative;
      }
      return res;
    }

    /// <summary>
    /// If necessary, apply built-in trigonometric formulae
    /// </summary>
    static MItem funcItemCtg(MItem x) {
      MItem res = null;
      // Mirror of funcItemTan with the reciprocal identities, for example ctg(arcsin u) = (1 -
      // u^2)^(1/2)/u and ctg(arccos u) = u/(1 - u^2)^(1/2).
      if (x.Type == TermType.Function && x.Items.Length == 1) {
        if (!x.Inverse) {
          if (x.Text == Functions.Arcctg) {
            res = x[0];
          } else if (x.Text == Functions.Arctg) {
            res = 1 / x[0];
          } else if (x.Text == Functions.Arcsin) {
            res = rootItem(1 - (x[0]^2), 2d) / x[0];
          } else if (x.Text == Functions.Arccos) {
            res = x[0] / rootItem(1 - (x[0]^2), 2d) ;
          }
        }
      } else {
        MItem xr = x.GetItemWithOptions(true, false);
        // Cotangent has no value at either end of the table, 0 and HalfTurn, and both raise the
        // same error; at HalfTurn/2 it is 0.
        if (xr == Constants.Zero) {
          throw new EvaluationException(Errors.ResultIsAboveMaxAllowedPositiveNumber);
        } else if (xr - HalfTurn/6d == Constants.Zero) {
          res = rootItem(new MItem("3"), 2d);
        } else if (xr - HalfTurn/4d == Constants.Zero) {
          res = new MItem("1");
        } else if (xr - HalfTurn/3d == Constants.Zero) {
          res = new MItem("1") / rootItem(new MItem("3"), 2d);
        } else if (xr - HalfTurn/2d == Constants.Zero) {
          res = new MItem("0");
        } else if (xr - 2*HalfTurn/3d == Constants.Zero) {
          res = -new MItem("1") / rootItem(new MItem("3"), 2d);
        } else if (xr - 3*HalfTurn/4d == Constants.Zero) {
          res = -new MItem("1");
        } else if (xr - 5*HalfTurn/6d == Constants.Zero) {
          res = -rootItem(new MItem("3"), 2d);
        } else if (xr - HalfTurn == Constants.Zero) {
          throw new EvaluationException(Errors.ResultIsAboveMaxAllowedPositiveNumber);
        }
      }
      // Cotangent is odd, so the sign of x is copied onto a table result: ctg(-60) gives
      // -(1/3^(1/2)).
      if (res == null) {
        res = ctgItem(x);
      } else if (x.Negative) {
        res.Negative = !res.Negative;
      }
      return res;
    }

    /// <summary>
    /// Every angle table in this file is written in fractions of this value. Changing it changes
    /// every exact trigonometric and inverse trigonometric result.
    /// </summary>
    static MItem HalfTurn {
      get {
        if (halfTurn == null) {
          halfTurn = new MItem("180");
        }
        return halfTurn;
      }
    }

    static MItem One {
      get {
        if (one == null) {
          one = new MItem("1");
        }
        return one;
      }
    }

    static MItem Half {
      get {
        if (half == null) {
          // The operand 2 is built with the sixth constructor flag set. That is the inverse flag,
          // in the same position as in the Create calls elsewhere, so Half stands for 1/2.
          half = new MItem(new MItem[] { }, "2", TermType.Operand, TermOrigin.Numeric, false, true);
        }
        return half;
      }
    }

    /// <summary>
    /// 2^(1/2) * 1/2, the sine of HalfTurn/4; the arcsin, arccos, arcsec and arccosec tables
    /// compare against it.
    /// </summary>
    static MItem HalfSqrt2 {
      get {
        if (halfSqrt2 == null) {
          halfSqrt2 = rootItem(new MItem("2"), 2d)*Half;
        }
        return halfSqrt2;
      }
    }

    /// <summary>
    /// 3^(1/2) * 1/2, matched as HalfTurn/3 by arcsin and as HalfTurn/6 by arccos.
    /// </summary>
    static MItem HalfSqrt3 {
      get {
        if (halfSqrt3 == null) {
          halfSqrt3 = rootItem(new MItem("3"), 2d)*Half;
        }
        return halfSqrt3;
      }
    }

    /// <summary>
    /// Tangent of HalfTurn/3, and below it the tangent of HalfTurn/6; the arctg and arcctg tables
    /// compare against these two.
    /// </summary>
    static MItem Sqrt3 {
      get {
        if (sqrt3 == null) {
          sqrt3 = rootItem(new MItem("3"), 2d);
        }
        return sqrt3;
      }
    }

    static MItem InvSqrt3 {
      get {
        if (invSqrt3 == null) {
          invSqrt3 = 1 / rootItem(new MItem("3"), 2d);
        }
        return invSqrt3;
      }
    }

    /// <summary>
    /// If necessary, apply built-in trigonometric formulae
    /// </summary>
    static MItem funcItemArcsinByFormulae(MItem x) {
      // The plain arcsin node is built first and stays the result unless one of the rules below
      // replaces it; for a negative x it already carries the sign.
      MItem res = funcItemArcsin(x);
      // arcsin(sin a) collapses to a, and a sign on the sin node is carried onto a. Square roots
      // skip this branch so that they reach the value table below.
      if (x.Type == TermType.Function && x.Items.Length == 1 && x.Text != Functions.Sqrt) {
        if (x.Text == Functions.Sin && !x.Inverse) {
          res = x[0];
          if (x.Negative) {
            res.Negative = !res.Negative;
          }
        }
      } else if (x.Type == TermType.Operand || (x.Type == TermType.Operator && x.Text == Operators.Multiplication || x.Text == Functions.Sqrt && x.Items.Length == 1)) {
        MItem xr = x.GetItemWithOptions(true, false);
        if (xr == Constants.Zero) {
          res = 0d;
        } else if (xr - Half == Constants.Zero) {
          res = HalfTurn/6d;
        } else if (xr - HalfSqrt2 == Constants.Zero) {
          res = HalfTurn/4d;
        } else if (xr - HalfSqrt3 == Constants.Zero) {
          res = HalfTurn/3d;
        } else if (xr - One == Constants.Zero) {
          res = HalfTurn/2d;
        }
        // If nothing matched, res is still the arcsin node, which already has the sign. Otherwise
        // the sign of x goes onto the angle because arcsin is odd, so arcsin(-1/2) becomes
        // -(HalfTurn/6).
        if (res.Text != Functions.Arcsin) {
          res.Negative = x.Negative;
        }
      }
      return res;
    }

    /// <summary>
    /// If necessary, apply built-in trigonometric formulae
    /// </summary>
    static MItem funcItemArccosByFormulae(MItem x) {
      MItem res = funcItemArccos(x);
      // The default result is kept so that a table hit can be detected by reference below. For a
      // negative x that default is already HalfTurn/2 + arcsin(|x|).
      MItem arccos = res;
      if (x.Type == TermType.Function && x.Items.Length == 1 && x.Text != Functions.Sqrt) {
        if (x.Text == Functions.Cos && !x.Inverse) {
          // arccos(cos a) gives a, and arccos(-cos a) gives HalfTurn - a, following arccos(-u) =
          // HalfTurn - arccos(u).
          if (x.Negative) {
            res = HalfTurn - x[0];
          } else {
            res = x[0];
          }
        }
      } else if (x.Type == TermType.Operand || (x.Type == TermType.Operator && x.Text == Operators.Multiplication || x.Text == Functions.Sqrt && x.Items.Length == 1)) {
        MItem xr = x.GetItemWithOptions(true, false);
        // The cosine values in reverse: 0 maps to HalfTurn/2, 1/2 to HalfTurn/3, HalfSqrt2 to
        // HalfTurn/4, HalfSqrt3 to HalfTurn/6 and 1 to 0.
        if (xr == Constants.Zero) {
          res = HalfTurn / 2d;
        } else if (xr - Half == Constants.Zero) {
          res = HalfTurn / 3d;
        } else if (xr - HalfSqrt2 == Constants.Zero) {
          res = HalfTurn / 4d;
        } else if (xr - HalfSqrt3 == Constants.Zero) {
          res = HalfTurn / 6d;
        } else if (xr - One == Constants.Zero) {
          res = 0d;
        }
        // A matched magnitude becomes the angle of a negative argument through HalfTurn - angle.
        // With HalfTurn at 180, arccos(-1/2) = 180 - 60 = 120.
        if (!ReferenceEquals(res, arccos) && x.Negative) {
          res = HalfTurn - res;
        }
      }
      return res;
    }

    /// <summary>
    /// If necessary, apply built-in trigonometric formulae
    /// </summary>
    static MItem funcItemArcsecByFormulae(MItem x, ActionContext store) {
      // arcsec uses the cosine table on the reciprocal, since arcsec(u) = arccos(1/u). Each row
      // evaluates 1/xr and compares it with 1/2, HalfSqrt2, HalfSqrt3 and 1; for u = 2 the
      // reciprocal is 1/2 and the result is HalfTurn/3.
      MItem res = funcItemArcsec(x);
      if (x.Type == TermType.Operand || (x.Type == TermType.Operator && x.Text == Operators.Multiplication || x.Text == Functions.Sqrt && x.Items.Length == 1)) {
        MItem xr = x.GetItemWithOptions(true, false);
        // A match on the printed text of the magnitude selects HalfTurn/2 before any reciprocal is
        // evaluated.
        if (xr.ToString() == "90") {
          res = HalfTurn / 2d;
        } else if (AtomEvaluation(1 / xr, store) - Half == Constants.Zero) {
          res = HalfTurn / 3d;
        } else if (AtomEvaluation(1 / xr, store) - HalfSqrt2 == Constants.Zero) {
          res = HalfTurn / 4d;
        } else if (AtomEvaluation(1 / xr, store) - HalfSqrt3 == Constants.Zero) {
          res = HalfTurn / 6d;
        } else if (AtomEvaluation(1 / xr, store) - One == Constants.Zero) {
          res = 0d;
        }
        // For a negative argument a matched angle becomes HalfTurn - angle, as for arccos. An
        // unmatched arcsec node keeps x, sign included, as its argument.
        if (res.Text != Functions.Arcsec && x.Negative) {
          res = HalfTurn - res;
        }
      }
      return res;
    }

    /// <summary>
    /// If necessary, apply built-in trigonometric formulae
    /// </summary>
    static MItem funcItemArccosecByFormulae(MItem x, ActionContext store) {
      // arccosec uses the sine table on the reciprocal, since arccosec(u) = arcsin(1/u): u = 2
      // gives HalfTurn/6 and u = 1 gives HalfTurn/2.
      MItem res = funcItemArccosec(x);
      if (x.Type == TermType.Operand || (x.Type == TermType.Operator && x.Text == Operators.Multiplication || x.Text == Functions.Sqrt && x.Items.Length == 1)) {
        MItem xr = x.GetItemWithOptions(true, false);
        if (xr.ToString() == "90") {
          res = 0d;
        } else if (AtomEvaluation(1 / xr, store) - Half == Constants.Zero) {
          res = HalfTurn / 6d;
        } else if (AtomEvaluation(1 / xr, store) - HalfSqrt2 == Constants.Zero) {
          res = HalfTurn / 4d;
        } else if (AtomEvaluation(1 / xr, store) - HalfSqrt3 == Constants.Zero) {
          res = HalfTurn / 3d;
        } else if (AtomEvaluation(1 / xr, store) - One == Constants.Zero) {
          res = HalfTurn / 2d;
        }
        // arccosec is odd, so a matched angle takes the sign of x, while an unmatched arccosec
        // node keeps x as its argument.
        if (res.Text != Functions.Arccosec) {
          res.Negative = x.Negative;
        }
      }
      return res;
    }

    /// <summary>
    /// If necessary, apply built-in trigonometric formulae
    /// </summary>
    static MItem funcItemArctgByFormulae(MItem x) {
      MItem res = funcItemArctg(x);
      if (x.Type == TermType.Function && x.Items.Length == 1 && x.Text != Functions.Sqrt) {
        // arctg(tg a) collapses to a, and a sign on the tg node moves onto a.
        if (x.Text == Functions.Tg && !x.Inverse) {
          res = x[0];
          if (x.Negative) {
            res.Negative = !res.Negative;
          }
        }
      } else if (x.Type == TermType.Operand || (x.Type == TermType.Operator && x.Text == Operators.Multiplication || x.Text == Functions.Sqrt && x.Items.Length == 1)) {
        // The tangent values 0, 1/3^(1/2), 1 and 3^(1/2) map to 0, HalfTurn/6, HalfTurn/4 and
        // HalfTurn/3, and a text match selects HalfTurn/2.
        MItem xr = x.GetItemWithOptions(true, false);
        if (xr == Constants.Zero) {
          res = 0d;
        } else if (xr - InvSqrt3 == Constants.Zero) {
          res = HalfTurn / 6d;
        } else if (xr - One == Constants.Zero) {
          res = HalfTurn / 4d;
        } else if (xr - Sqrt3 == Constants.Zero) {
          res = HalfTurn / 3d;
        } else if (xr.Text == "90") {
          res = HalfTurn / 2d;
        }
        // arctg is odd, so a matched angle takes the sign of x: arctg(-1) = -(HalfTurn/4). An
        // unmatched arctg node already carries the sign.
        if (res.Text != Functions.Arctg) {
          res.Negative = x.Negative;
        }
      }
      return res;
    }

    /// <summary>
    /// If necessary, apply built-in trigonometric formulae
    /// </summary>
    static MItem funcItemArcctgByFormulae(MItem x) {
      MItem res = funcItemArcctg(x);
      // For a negative x the default is HalfTurn - arcctg(|x|). The reference is kept so that a
      // table hit can be detected by identity.
      MItem arcctg = res;
      if (x.Type == TermType.Function && x.Items.Length == 1 && x.Text != Functions.Sqrt) {
        if (x.Text == Functions.Ctg && !x.Inverse) {
          if (x.Negative) {
            res = HalfTurn - x[0];
          } else {
            res = x[0];
          }
        }
      } else if (x.Type == TermType.Operand || (x.Type == TermType.Operator && x.Text == Operators.Multiplication || x.Text == Functions.Sqrt && x.Items.Length == 1)) {
        MItem xr = x.GetItemWithOptions(true, false);
        // The arctg table in reverse: 3^(1/2) gives HalfTurn/6, 1 gives HalfTurn/4, 1/3^(1/2)
        // gives HalfTurn/3 and 0 gives HalfTurn/2.
        if (xr.Text == "90") {
          res = 0d;
        } else if (xr - Sqrt3 == Constants.Zero) {
          res = HalfTurn / 6d;
        } else if (xr - One == Constants.Zero) {
          res = HalfTurn / 4d;
        } else if (xr - InvSqrt3 == Constants.Zero) {
          res = HalfTurn / 3d;
        } else if (xr == Constants.Zero) {
          res = HalfTurn / 2d;
        }
        // A matched angle for a negative argument becomes HalfTurn - angle. With HalfTurn at 180,
        // arcctg(-1) = 180 - 45 = 135.
        if (!ReferenceEquals(res, arcctg) && x.Negative) {
          res = HalfTurn - res;
        }
      }
      return res;
    }

    /// <summary>
    /// Specifies Differentiate(ln(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNLn(MItem x, MItem variable) {
      // Chain rule, as in every helper of this group: x is the function node, x[0] its argument,
      // and the result is the derivative of x[0] times the outer derivative; here d ln u = u'/u.
      // The sign of x is not handled here, because differentiationItem applies it afterwards.
      return differentiationItem(x[0], variable)/x[0];
    }

    /// <summary>
    /// Specifies Differentiate(lg(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNLg(MItem x, MItem variable) {
      // d lg u = u'/(u ln b), where b is the base held by Constants.CommonLogarithm.
      return differentiationItem(x[0], variable)/(x[0]*funcItemLn(new MItem(Constants.CommonLogarithm)));
    }

    /// <summary>
    /// Specifies Differentiate(log(&lt;arg&gt;;arg 2;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNLog(MItem x, MItem variable) {
      // The base x[1] is treated as a constant, giving d log(u; b) = u'/(u ln b) with no term for
      // a base that depends on the variable.
      return differentiationItem(x[0], variable)/(x[0]*funcItemLn(new MItem(x[1])));
    }

    /// <summary>
    /// Specifies Differentiate(abs(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNAbs(MItem x, MItem variable) {
      // d|u| = u' * |u|/u, with the sign of u written as |u|/u.
      return differentiationItem(x[0], variable)*funcItemAbs(x[0])/x[0];
    }

    /// <summary>
    /// Specifies Differentiate(sin(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNSin(MItem x, MItem variable) {
      // d sin u = u' cos u, built with cosItem so that a sign on u is dropped inside cos.
      return differentiationItem(x[0], variable)*cosItem(x[0]);
    }

    /// <summary>
    /// Specifies Differentiate(cos(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNCos(MItem x, MItem variable) {
      // d cos u = -u' sin u.
      return -differentiationItem(x[0], variable)*sinItem(x[0]);
    }

    /// <summary>
    /// Specifies Differentiate(sqrt(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNSqrt(MItem x, MItem variable) {
      // d sqrt(u) = u'/(2 sqrt(u)).
      return differentiationItem(x[0], variable)/(2d*funcItemSqrt(x[0]));
    }

    /// <summary>
    /// Specifies Differentiate(nthroot(&lt;arg&gt;;&lt;arg 2&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNNthroot(MItem x, MItem variable) {
      // Power rule for u^(1/n), with n treated as a constant: d nthroot(u; n) = u'/(n *
      // nthroot(u^(n-1); n)). For n = 3 the denominator is 3 * nthroot(u^2; 3).
      return differentiationItem(x[0], variable)/(x[1]*funcItemNthroot(x[0] ^ (x[1]-1d), x[1]));
    }

    /// <summary>
    /// Specifies Differentiate(tg(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNTg(MItem x, MItem variable) {
      // d tg u = u'/cos^2 u.
      return differentiationItem(x[0], variable)/(cosItem(x[0]) ^ 2d);
    }

    /// <summary>
    /// Specifies Differentiate(ctg(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNCtg(MItem x, MItem variable) {
      // d ctg u = -u'/sin^2 u.
      return -differentiationItem(x[0], variable)/(sinItem(x[0]) ^ 2d);
    }

    /// <summary>
    /// Specifies Differentiate(sec(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNSec(MItem x, MItem variable) {
      // d sec u = u' tg u sec u.
      return differentiationItem(x[0], variable)*tgItem(x[0])*funcItemSec(x[0]);
    }

    /// <summary>
    /// Specifies Differentiate(cosec(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNCosec(MItem x, MItem variable) {
      // d cosec u = -u' ctg u cosec u.
      return -differentiationItem(x[0], variable)*ctgItem(x[0])*funcItemCosec(x[0]);
    }

    /// <summary>
    /// Specifies Differentiate(sh(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNSh(MItem x, MItem variable) {
      // d sh u = u' ch u.
      return differentiationItem(x[0], variable)*funcItemCh(x[0]);
    }

    /// <summary>
    /// Specifies Differentiate(ch(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNCh(MItem x, MItem variable) {
      // d ch u = u' sh u.
      return differentiationItem(x[0], variable)*funcItemSh(x[0]);
    }

    /// <summary>
    /// Specifies Differentiate(th(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNTh(MItem x, MItem variable) {
      // d th u = u' sech^2 u.
      return differentiationItem(x[0], variable)*(funcItemSech(x[0]) ^ 2d);
    }

    /// <summary>
    /// Specifies Differentiate(cth(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNCth(MItem x, MItem variable) {
      // d cth u = -u' cosech^2 u.
      return -differentiationItem(x[0], variable)*(funcItemCosech(x[0]) ^ 2d);
    }

    /// <summary>
    /// Specifies Differentiate(arcsin(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNAsin(MItem x, MItem variable) {
      // d arcsin u = u'/sqrt(1 - u^2); the arccos rule below is its negation.
      return differentiationItem(x[0], variable)/funcItemSqrt(1d - (x[0] ^ 2d));
    }

    /// <summary>
    /// Specifies Differentiate(arccos(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNAcos(MItem x, MItem variable) {
      return -differentiationItem(x[0], variable)/funcItemSqrt(1d - (x[0] ^ 2d));
    }

    /// <summary>
    /// Specifies Differentiate(arctg(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNAtg(MItem x, MItem variable) {
      // d arctg u = u'/(1 + u^2); the arcctg rule below is its negation.
      return differentiationItem(x[0], variable)/(1d + (x[0] ^ 2d));
    }

    /// <summary>
    /// Specifies Differentiate(arcctg(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNActg(MItem x, MItem variable) {
      return -differentiationItem(x[0], variable)/(1d + (x[0] ^ 2d));
    }

    /// <summary>
    /// Specifies Differentiate(arcsec(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNAsec(MItem x, MItem variable) {
      // d arcsec u = u'/(|u| sqrt(u^2 - 1)); the arccosec rule below differs only in sign.
      return differentiationItem(x[0], variable)/(funcItemAbs(x[0])*funcItemSqrt((x[0] ^ 2d) - 1d));
    }

    /// <summary>
    /// Specifies Differentiate(arccosec(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNAcosec(MItem x, MItem variable) {
      return -differentiationItem(x[0], variable)/(funcItemAbs(x[0])*funcItemSqrt((x[0] ^ 2d) - 1d));
    }

    /// <summary>
    /// Specifies Differentiate(arsh(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNAsh(MItem x, MItem variable) {
      // d arsh u = u'/sqrt(u^2 + 1).
      return differentiationItem(x[0], variable)/funcItemSqrt((x[0] ^ 2d) + 1d);
    }

    /// <summary>
    /// Specifies Differentiate(arch(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNAch(MItem x, MItem variable) {
      // d arch u = u'/sqrt(u^2 - 1).
      return differentiationItem(x[0], variable)/funcItemSqrt((x[0] ^ 2d) - 1d);
    }

    /// <summary>
    /// Specifies Differentiate(arth(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNAth(MItem x, MItem variable) {
      // d arth u = u'/(1 - u^2).
      return differentiationItem(x[0], variable)/(1d - (x[0] ^ 2d));
    }

    /// <summary>
    /// Specifies Differentiate(arcth(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNActh(MItem x, MItem variable) {
      // arcth has the same derivative formula as arth, u'/(1 - u^2); the two differ only in the
      // domain of u.
      return differentiationItem(x[0], variable)/(1d - (x[0] ^ 2d));
    }

    /// <summary>
    /// Specifies Differentiate(exp(&lt;arg&gt;;&lt;var&gt;)
    /// </summary>
    static MItem funcItemDiffNExp(MItem x, MItem variable) {
      // d exp u = u' exp u.
      return differentiationItem(x[0], variable)*funcItemExp(x[0]);
    }

    /// <summary>
    /// Differentiates sums, products, quotients and powers
    /// </summary>
    static MItem funcItemDiffNSys(MItem x, MItem variable) {
      MItem y;
      if (x.Text == Operators.Composition) {
        // For a sum, each term is differentiated and the results are added in order.
        y = differentiationItem(x[0], variable);
        for (int i = 1, ie = x.Items.Length; i < ie; i++) {
          y += differentiationItem(x[i], variable);
        }
      } else if (x.Text == Operators.Multiplication) {
        // Product rule over any number of factors. Pass i multiplies every factor, with factor i
        // replaced by its derivative, and the passes are added: a*b*c gives a'*b*c + a*b'*c +
        // a*b*c'.
        y = 0d;
        MItem yi;
        int i = 0, ie = x.Items.Length;
        while (i < ie) {
          int j = 0;
          yi = 1d;
          for (; j < ie; j++) {
            yi *= ((j == i) ? differentiationItem(x[j], variable) : x[j]);
          }
          i++;
          y += yi;
        }
      } else if (x.Text == Operators.Division && x.Items.Length == 2) {
        // Quotient rule for exactly two operands: (u'v - uv')/v^2.
        y = (differentiationItem(x[0], variable)*x[1] - x[0]*differentiationItem(x[1], variable))/(x[1] ^ 2d);
      } else if (x.Text == Operators.Exponentiation && x.Items.Length == 2) {
        // General power rule d(u^v) = u^v (v' ln u + u' v/u). With a constant exponent v' is 0, so
        // x^3 by x gives x^3 * (0 * ln x + 1 * 3/x).
        y = (x[0] ^ x[1])*(differentiationItem(x[1], variable)*funcItemLn(x[0]) + differentiationItem(x[0], variable)*x[1]/x[0]);
      } else {
        // Any other operator, or a division or power with other than two operands, raises
        // CanNotCalculate.
        throw new EvaluationException(Errors.CanNotCalculate);
      }
      return y;
    }

    /// <summary>
    /// Main differentiation function
    /// </summary>
    static MItem funcItemDiff(MItem item, MItem variable) {
      MItem Result;
      // Dispatch is on the function name only. Arity is not checked here, so each helper reads
      // x[0], and x[1] for log and nthroot, directly.
      if (item.Text == Functions.Ln) {
        Result = funcItemDiffNLn(item, variable);
      } else if (item.Text == Functions.Lg) {
        Result = funcItemDiffNLg(item, variable);
      } else if (item.Text == Functions.Log) {
        Result = funcItemDiffNLog(item, variable);
      } else if (item.Text == Functions.Abs) {
        Result = funcItemDiffNAbs(item, variable);
      } else if (item.Text == Functions.Sin) {
        Result = funcItemDiffNSin(item, variable);
      } else if (item.Text == Functions.Cos) {
        Result = funcItemDiffNCos(item, variable);
      } else if (item.Text == Functions.Sqrt) {
        Result = funcItemDiffNSqrt(item, variable);
      } else if (item.Text == Functions.Nthroot) {
        Result = funcItemDiffNNthroot(item, variable);
      } else if (item.Text == Functions.Tg) {
        Result = funcItemDiffNTg(item, variable);
      } else if (item.Text == Functions.Ctg) {
        Result = funcItemDiffNCtg(item, variable);
      } else if (item.Text == Functions.Sec) {
        Result = funcItemDiffNSec(item, variable);
      } else if (item.Text == Functions.Cosec) {
        Result = funcItemDiffNCosec(item, variable);
      } else if (item.Text == Functions.Sh) {
        Result = funcItemDiffNSh(item, variable);
      } else if (item.Text == Functions.Ch) {
        Result = funcItemDiffNCh(item, variable);
      } else if (item.Text == Functions.Th) {
        Result = funcItemDiffNTh(item, variable);
      } else if (item.Text == Functions.Cth) {
        Result = funcItemDiffNCth(item, variable);
      } else if (item.Text == Functions.Arcsin) {
        Result = funcItemDiffNAsin(item, variable);
      } else if (item.Text == Functions.Arccos) {
        Result = funcItemDiffNAcos(item, variable);
      } else if (item.Text == Functions.Arctg) {
        Result = funcItemDiffNAtg(item, variable);
      } else if (item.Text == Functions.Arcctg) {
        Result = funcItemDiffNActg(item, variable);
      } else if (item.Text == Functions.Arcsec) {
        Result = funcItemDiffNAsec(item, variable);
      } else if (item.Text == Functions.Arccosec) {
        Result = funcItemDiffNAcosec(item, variable);
      } else if (item.Text == Functions.Arsh) {
        Result = funcItemDiffNAsh(item, variable);
      } else if (item.Text == Functions.Arch) {
        Result = funcItemDiffNAch(item, variable);
      } else if (item.Text == Functions.Arth) {
        Result = funcItemDiffNAth(item, variable);
      } else if (item.Text == Functions.Arcth) {
        Result = funcItemDiffNActh(item, variable);
      } else if (item.Text == Functions.Exp) {
        Result = funcItemDiffNExp(item, variable);
      } else if (item.Text == Functions.El && item.Items.Length == 2 && item[1].IsDouble() &&
        variable.Text == item.Text && variable.Items.Length == item.Items.Length && variable[1].IsDouble()) {
        // Element of an indexed variable: when the variable is itself an El node with a numeric
        // index, the result is 1 if the unsigned item equals the variable and 0 otherwise. So
        // el(v;2) differentiated by el(v;2) gives 1, and el(v;3) by el(v;2) gives 0.
        Result = variable == item.GetItemWithOptions(true, false) ? 1 : 0;
      } else {
        // A function with no known rule is left as an unevaluated Diff(item; variable) node.
        Result = new MItem(new MItem[] { item, variable }, Functions.Diff, TermType.Function, TermOrigin.Calculated, item.Negative, false);
      }
      return Result;
    }

    /// <summary>
    /// Differentiation of a single argument
    /// </summary>
    static MItem differentiationItem(MItem item, MItem variable) {
      MItem Result;
      // An inverted item 1/o is differentiated as -o'/o^2 on the non-inverted copy o. That copy
      // keeps the item's sign, so the recursive call handles the sign.
      if (item.Inverse) {
        MItem o = item.GetItemWithOptions(false, true);
        Result = -differentiationItem(o, variable)/(o ^ 2d);
      } else {
        if (item.Type == TermType.Operator) {
          Result = funcItemDiffNSys(item, variable);
        } else if (item.Type == TermType.Function) {
          Result = funcItemDiff(item, variable);
        } else if (item.Type == TermType.Operand) {
          // An operand depends on the variable only when both are operands with the same text: x
          // by x gives 1, while y or a number by x gives 0.
          int varResult;
          if (variable.Type != TermType.Operand || !(variable.Text == item.Text)) {
            varResult = 0;
          } else {
            varResult = 1;
          }
          Result = varResult;
        } else {
          throw new EvaluationException(Errors.CanNotCalculate);
        }
        // The sign flag is applied last, so -f differentiates to -(f') and the callees above work
        // on the unsigned node.
        if (item.Negative) {
          Result = -Result;
        }
      }
      return Result;
    }

    /// <summary>
    /// Performs differentiation of the specified expression by a variable
    /// </summary>
    /// <param name="value"></param>
    /// <param name="variable"></param>
    /// <returns></returns>
    public static MItem DifferentiateEx(MItem value, MItem variable, ActionContext store) {
      // Debug logging of the input and output only; it does not affect the result.
      if (GlobalParams.Debug) {
        GlobalParams.AppendToLog("Differentiate in : " + value + " by " + variable, "Symbolic.Expression.Differentiate");
      }
      // The input is prepared, decomposed and evaluated before differentiation so the rules see
      // simplified nodes. The derivative goes to Compose without another evaluation pass.
      value = Expansion.Prepare(ref value);
      value = BasicRules.Decompose(value);
      value = AtomEvaluation(value, store);
      value = differentiationItem(value, variable);
      value = BasicRules.Compose(value);
      if (GlobalParams.Debug) {
        GlobalParams.AppendToLog("Differentiate out : " + value + " by " + variable, "Symbolic.Expression.Differentiate");
      }
      return value;
    }

    /// <summary>
    /// Returns the absolute value of argument
    /// </summary>
    static MItem funcItemAbs(MItem x) {
      // A plain number folds directly: abs(-3) gives 3.
      if (x.IsDouble()) {
        return new MItem(System.Math.Abs(x.ToDouble()).ToString());
      }
      // A numeric reciprocal loses only its sign and stays inverted, so abs(-1/4) gives 1/4.
      if (x.Inverse && x.Origin == TermOrigin.Numeric) {
        return x.GetItemWithOptions(true, false);
      }
      // A product whose factors are all numeric operands folds to a number. The loop walks from
      // the last factor and stops at the first non-numeric one, so i reaching -1 means every
      // factor was numeric. For 2 * (1/8), v is 0.25, and the product's own inverse flag is kept
      // on the result.
      if (x.Type == TermType.Operator && x.Text == Operators.Multiplication) {
        double v = 1d;
        int i;
        for (i = x.Items.Length-1; i >= 0; i--) {
          if (x[i].Type != TermType.Operand || x[i].Origin != TermOrigin.Numeric) {
            break;
          }
          if (x[i].Inverse) {
            v *= 1d/x[i].ToDouble();
          } else {
            v *= x[i].ToDouble();
          }
        }
        if (i == -1) {
          MItem res = new MItem(MathMethods.LongNumberSystem(System.Math.Abs(v)));
          res.Inverse = x.Inverse;
          return res;
        }
      }
      // Anything else stays as an abs node.
      return MItem.Create(new MItem[] { x }, Functions.Abs, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the remainder of division of two arguments
    /// </summary>
    static MItem funcItemMod(MItem x, MItem y) {
      // Both arguments numeric: the C# remainder is used, whose sign follows the dividend, so
      // mod(-7; 3) gives -1. Otherwise the mod node is kept.
      if (x.IsDouble() && y.IsDouble()) {
        return new MItem(MathMethods.LongNumberSystem(x.ToDouble() % y.ToDouble()));
      }
      return MItem.Create(new MItem[] { x, y }, Functions.Mod, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Rounds the first argument to the amount of accurate digits after the decimal point determined by the second argument.
    /// </summary>
    static MItem funcItemRound(MItem x, MItem y) {
      if (x.IsDouble() && y.IsDouble()) {
        double value = y.ToDouble();
        // The digit count must be a whole number, so round(2.345; 1.5) raises WrongArguments.
        // Math.Round rounds ties to even and rejects digit counts outside 0 to 15.
        if ((int)value != value) {
          throw new EvaluationException(Errors.WrongArguments);
        }
        return new MItem(MathMethods.LongNumberSystem(System.Math.Round(x.ToDouble(), (int)y.ToDouble())));
      }
      return MItem.Create(new MItem[] { x, y }, Functions.Round, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Removes the fractional part of the function
    /// </summary>
    static MItem funcItemTrunc(MItem x) {
      // Numbers truncate toward zero: 3.7 gives 3 and -3.7 gives -3.
      if (x.IsDouble()) {
        return new MItem(System.Math.Truncate(x.ToDouble()).ToString());
      }
      
      // A numeric reciprocal 1/t is truncated through the value 1/t and keeps the sign flag of x,
      // so 1/4 gives 0.
      if (x.Inverse && x.Origin == TermOrigin.Numeric) {
        return new MItem(new MItem[] { }, MathMethods.LongNumberSystem(System.Math.Truncate(1d/Convert.ToDouble(x.Text))), TermType.Operand, TermOrigin.Numeric, x.Negative, false);
      }
      // Same all-numeric product scan as funcItemAbs.
      if (x.Type == TermType.Operator && x.Text == Operators.Multiplication) {
        double v = 1d;
        int i;
        for (i = x.Items.Length-1; i >= 0; i--) {
          if (x[i].Type != TermType.Operand || x[i].Origin != TermOrigin.Numeric) {
            break;
          }
          if (x[i].Inverse) {
            v *= 1d/x[i].ToDouble();
          } else {
            v *= x[i].ToDouble();
          }
        }
        if (i == -1) {
          // The product's inverse flag becomes 1/v before truncation, and the sign is reapplied
          // afterwards. For -(7 * 1/2), v is 3.5, truncation gives 3 and the result is -3.
          MItem res = new MItem(MathMethods.LongNumberSystem(System.Math.Truncate(x.Inverse ? 1d/v : v)));
          if (x.Negative) {
            res.Negative = !res.Negative;
          }
          return res;
        }
      }
      return MItem.Create(new MItem[] { x }, Functions.Trunc, TermType.Function, TermOrigin.Calculated, false, false);
    }
    
    /// <summary>
    /// Calculates a natural logarithm
    /// </summary>
    static MItem funcItemLn(MItem x) {
      // ln of zero is rejected with Uncertainty.
      if (x == Constants.Zero) {
        throw new EvaluationException(Errors.Uncertainty);
      }
      // ln of a power becomes exponent times ln of the base. The sign and inverse flags of the
      // power node are moved onto the base first, so 1/(a^b) gives b * ln(1/a).
      if (x.Text == Operators.Exponentiation) {
        MItem y = x[0];
        if (x.Negative) {
          y = -y;
        }
        if (x.Inverse) {
          y = 1d/y;
        }
        return x[1]*funcItemLn(y);
      }
      // ln of a product is the sum of the logs of its factors. A factor counts as inverted when
      // exactly one of it and the product is inverted, and such a factor is subtracted as the log
      // of its non-inverted form: a * b * (1/c) gives ln a + ln b - ln c.
      if (x.Text == Operators.Multiplication) {
        MItem mltRes = Constants.Zero;
        for (int i = 0; i < x.Items.Length; i++) {
          bool inv = x.Inverse;
          if (x[i].Inverse) {
            inv = !inv;
          }
          if (inv) {
            mltRes -= funcItemLn(x[i].GetItemWithOptions(false, true));
          } else {
            mltRes += funcItemLn(x[i]);
          }
        }
        return mltRes;
      }
      // ln 1 is 0 and ln of the operand Functions.Eu is 1; any other argument stays as an ln node.
      if (x == 1d) {
        return Constants.Zero;
      }
      if (x.Type == TermType.Operand && x.Text == Functions.Eu) {
        return 1d;
      }
      return MItem.Create(new MItem[] { x }, Functions.Ln, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Calculates lg (based 10 logarithm) from specified argument
    /// </summary>
    static MItem funcItemLg(MItem x) {
      if (x == Constants.Zero) {
        throw new EvaluationException(Errors.Uncertainty);
      }
      // Power and product rules as in funcItemLn, recursing through funcItemLg.
      if (x.Text == Operators.Exponentiation) {
        MItem y = x[0];
        if (x.Negative) {
          y = -y;
        }
        if (x.Inverse) {
          y = 1d/y;
        }
        return x[1]*funcItemLg(y);
      }
      if (x.Text == Operators.Multiplication) {
        MItem mltRes = Constants.Zero;
        for (int i = 0; i < x.Items.Length; i++) {
          bool inv = x.Inverse;
          if (x[i].Inverse) {
            inv = !inv;
          }
          if (inv) {
            mltRes -= funcItemLg(x[i].GetItemWithOptions(false, true));
          } else {
            mltRes += funcItemLg(x[i]);
          }
        }
        return mltRes;
      }
      if (x == 1d) {
        return Constants.Zero;
      }
      // Exact powers of ten above 1 fold to their exponent: 1000 divides down to 100, 10 and 1
      // with n = 3, and 3 is returned. For 50 the loop ends at 0.5, which is not 1, so lg(50)
      // stays symbolic. Arguments below 1 never enter the loop and also stay symbolic.
      if (x.IsDouble()) {
        double v = x.ToDouble();
        int n = 0;
        while (v > 1d) {
          v /= 10d;
          n++;
        }
        if (v == 1d) {
          return n;
        }
      }
      return MItem.Create(new MItem[] { x }, Functions.Lg, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Calculates the logarithm of the first argument to the base of the second 
    /// </summary>
    static MItem funcItemLog(MItem x, MItem y) {
      // An argument of zero, a base of zero and a base of one each raise their own error.
      // Otherwise the change-of-base rule applies, so log(8; 2) is built as ln 8 / ln 2 through
      // funcItemLn.
      if (x == Constants.Zero) {
        throw new EvaluationException(Errors.Uncertainty);
      }
      if (y == Constants.Zero) {
        throw new EvaluationException(Errors.LogarithmCanNotBeZeroBase);
      }
      if (y == 1d) {
        throw new EvaluationException(Errors.LogarithmCanNotBeOneBase);
      }
      return funcItemLn(x)/funcItemLn(y);
    }

    /// <summary>
    /// Calculates the exponential from specified argument
    /// </summary>
    static MItem funcItemExp(MItem x) {
      // exp is returned as a node and never folded.
      return MItem.Create(new MItem[] { x }, Functions.Exp, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the value of sin
    /// </summary>
    static MItem sinItem(MItem x) {
      // Sine is odd, so a negative argument is pulled out: sin(-a) is built as -sin(a), and the
      // function argument stays unsigned.
      if (x.Negative) {
        return -MItem.Create(new MItem[] { x.GetItemWithOptions(true, false) }, Functions.Sin, TermType.Function, TermOrigin.Calculated, false, false);
      } else {
        return MItem.Create(new MItem[] { x }, Functions.Sin, TermType.Function, TermOrigin.Calculated, false, false);
      }
    }

    /// <summary>
    /// Returns the value of cos
    /// </summary>
    static MItem cosItem(MItem x) {
      // Cosine is even, so the sign of the argument is dropped: cos(-a) is built as cos(a).
      return MItem.Create(new MItem[] { x.GetItemWithOptions(true, false) }, Functions.Cos, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the value of the square root
    /// </summary>
    static MItem funcItemSqrt(MItem x) {
      return MItem.Create(new MItem[] { x }, Functions.Sqrt, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the specified root of the specified degree
    /// </summary>
    static MItem funcItemNthroot(MItem x, MItem p) {
      return MItem.Create(new MItem[] { x, p }, Functions.Nthroot, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the value of tg
    /// </summary>
    static MItem tgItem(MItem x) {
      // Odd like sine, but here tg(-a) becomes tg(a) with its own negative flag set, instead of a
      // unary minus.
      if (x.Negative) {
        return MItem.Create(new MItem[] { x.GetItemWithOptions(true, false) }, Functions.Tg, TermType.Function, TermOrigin.Calculated, true, false);
      }
      return MItem.Create(new MItem[] { x }, Functions.Tg, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the value of ctg
    /// </summary>
    static MItem ctgItem(MItem x) {
      // Odd: ctg(-a) is built as -ctg(a).
      if (x.Negative) {
        return -MItem.Create(new MItem[] { x.GetItemWithOptions(true, false) }, Functions.Ctg, TermType.Function, TermOrigin.Calculated, false, false);
      }
      return MItem.Create(new MItem[] { x }, Functions.Ctg, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the value of sec
    /// </summary>
    static MItem funcItemSec(MItem x) {
      // Even: sec(-a) becomes sec(a).
      return MItem.Create(new MItem[] { x.GetItemWithOptions(true, false) }, Functions.Sec, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the value of cosec
    /// </summary>
    static MItem funcItemCosec(MItem x) {
      // Odd: cosec(-a) becomes -cosec(a).
      if (x.Negative) {
        return -MItem.Create(new MItem[] { x.GetItemWithOptions(true, false) }, Functions.Cosec, TermType.Function, TermOrigin.Calculated, false, false);
      }
      return MItem.Create(new MItem[] { x }, Functions.Cosec, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the value of sh
    /// </summary>
    static MItem funcItemSh(MItem x) {
      // Odd: sh(-a) becomes -sh(a).
      if (x.Negative) {
        return -MItem.Create(new MItem[] { x.GetItemWithOptions(true, false) }, Functions.Sh, TermType.Function, TermOrigin.Calculated, false, false);
      }
      return MItem.Create(new MItem[] { x }, Functions.Sh, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the value of ch
    /// </summary>
    static MItem funcItemCh(MItem x) {
      // Even: ch(-a) becomes ch(a).
      return MItem.Create(new MItem[] { x.GetItemWithOptions(true, false) }, Functions.Ch, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the value of sech
    /// </summary>
    static MItem funcItemSech(MItem x) {
      // Even: sech(-a) becomes sech(a).
      return MItem.Create(new MItem[] { x.GetItemWithOptions(true, false) }, Functions.Sech, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the value of cosech
    /// </summary>
    static MItem funcItemCosech(MItem x) {
      // Odd: cosech(-a) becomes -cosech(a).
      if (x.Negative) {
        return -MItem.Create(new MItem[] { x.GetItemWithOptions(true, false) }, Functions.CosecH, TermType.Function, TermOrigin.Calculated, false, false);
      }
      return MItem.Create(new MItem[] { x }, Functions.CosecH, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the value of arcsin
    /// </summary>
    static MItem funcItemArcsin(MItem x) {
      // Odd: arcsin(-u) becomes arcsin(u) with its negative flag set.
      if (x.Negative) {
        return MItem.Create(new MItem[] { x.GetItemWithOptions(true, false) }, Functions.Arcsin, TermType.Function, TermOrigin.Calculated, true, false);
      } 
      return MItem.Create(new MItem[] { x }, Functions.Arcsin, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the value of arccos
    /// </summary>
    static MItem funcItemArccos(MItem x) {
      // arccos(-u) is rewritten as HalfTurn/2 + arcsin(u), which equals HalfTurn - arccos(u). With
      // u = 1/2 and HalfTurn at 180 that is 90 + 30 = 120.
      if (x.Negative) {
        return HalfTurn / 2d + MItem.Create(new MItem[] { x.GetItemWithOptions(true, false) }, Functions.Arcsin, TermType.Function, TermOrigin.Calculated, false, false);
      }
      return MItem.Create(new MItem[] { x }, Functions.Arccos, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the value of arcsec
    /// </summary>
    static MItem funcItemArcsec(MItem x) {
      // No sign rewrite: the node wraps x exactly as given.
      return MItem.Create(new MItem[] { x }, Functions.Arcsec, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the value of arccosec
    /// </summary>
    static MItem funcItemArccosec(MItem x) {
      return MItem.Create(new MItem[] { x }, Functions.Arccosec, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the value of arctg
    /// </summary>
    static MItem funcItemArctg(MItem x) {
      // Odd: arctg(-u) becomes arctg(u) with its negative flag set.
      if (x.Negative) {
        return MItem.Create(new MItem[] { x.GetItemWithOptions(true, false) }, Functions.Arctg, TermType.Function, TermOrigin.Calculated, true, false);
      }
      return MItem.Create(new MItem[] { x }, Functions.Arctg, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Returns the value of arcctg
    /// </summary>
    static MItem funcItemArcctg(MItem x) {
      // arcctg(-u) becomes HalfTurn - arcctg(u).
      if (x.Negative) {
        return HalfTurn - MItem.Create(new MItem[] { x.GetItemWithOptions(true, false) }, Functions.Arcctg, TermType.Function, TermOrigin.Calculated, false, false);
      }
      return MItem.Create(new MItem[] { x }, Functions.Arcctg, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Element of a column vector by a 1-based index. Only a one-column matrix with a whole-number
    /// index in 1..Rows is folded; a fractional or out-of-range index raises NoElementByIndex, and
    /// a non-matrix or symbolic index leaves an el node.
    /// </summary>
    static MItem funcItemEl(MItem x, MItem y) {
      double n1;
      int n;
      MMatrix mtr;
      MItem res;
      if (x is MMatrix && y.IsDouble()) {
        n1 = y.ToDouble();
        if (n1 != (int)n1) {
          throw new EvaluationException(Errors.NoElementByIndex);
        }
        n = (int)n1;
        mtr = (MMatrix)x;
        if (n < 1 || n > mtr.Rows || mtr.Cols != 1) {
          throw new EvaluationException(Errors.NoElementByIndex);
        }
        // The element is taken through MItem.Create and then takes the sign of a negated matrix,
        // so el(-[a; b]; 2) gives -b.
        res = MItem.Create(mtr[n - 1, 0]);
        res.Negative = x.Negative ? !res.Negative : res.Negative;
      } else {
        res = MItem.Create(new MItem[] { x, y }, Functions.El, TermType.Function, TermOrigin.Calculated, false, false);
      }
      return res;
    }

    /// <summary>
    /// Two-index form: row y and column z, both 1-based whole numbers inside the matrix, or
    /// NoElementByIndex is raised. el(M; 2; 1) reads mtr[1, 0].
    /// </summary>
    static MItem funcItemEl(MItem x, MItem y, MItem z) {
      double n1, n2;
      int i, j;
      MMatrix mtr;
      MItem res;
      if (x is MMatrix && y.IsDouble() && z.IsDouble()) {
        n1 = y.ToDouble();
        n2 = z.ToDouble();
        if (n1 != (int)n1 || n2 != (int)n2) {
          throw new EvaluationException(Errors.NoElementByIndex);
        }
        i = (int)n1;
        j = (int)n2;
        mtr = (MMatrix)x;
        if (i < 1 || j < 1 || i > mtr.Rows || j > mtr.Cols) {
          throw new EvaluationException(Errors.NoElementByIndex);
        }
        res = MItem.Create(mtr[i - 1, j - 1]);
        res.Negative = x.Negative ? !res.Negative : res.Negative;
      } else {
        res = MItem.Create(new MItem[] { x, y, z }, Functions.El, TermType.Function, TermOrigin.Calculated, false, false);
      }
      return res;
    }

    /// <summary>
    /// Row count of a matrix, or a rows node for anything else.
    /// </summary>
    static MItem funcItemRows(MItem x) {
      if (x is MMatrix) {
        return ((MMatrix)x).Rows;
      } else {
        return MItem.Create(new MItem[] { x }, Functions.Rows, TermType.Function, TermOrigin.Calculated, false, false);
      }
    }

    /// <summary>
    /// Column count of a matrix, or a cols node for anything else.
    /// </summary>
    static MItem funcItemCols(MItem x) {
      if (x is MMatrix) {
        return ((MMatrix)x).Cols;
      } else {
        return MItem.Create(new MItem[] { x }, Functions.Cols, TermType.Function, TermOrigin.Calculated, false, false);
      }
    }

    /// <summary>
    /// Copies row y, counted from 1, of a matrix into a new 1-by-Cols matrix. The catch block takes
    /// every exception raised inside the try, including WrongArguments for an index outside 1..Rows
    /// and the one thrown for a fractional index. All such cases end in an unevaluated row node
    /// instead of an error.
    /// </summary>
    static MItem funcItemRow(MItem x, MItem y) {
      if (x is MMatrix && y.IsDouble()) {
        try {
          double n1 = y.ToDouble();
          if (n1 != (int)n1) {
            throw new Exception();
          }
          int n = (int)n1;
          MMatrix minput = (MMatrix)x;
          if (minput.Rows < n || n < 1) {
            throw new EvaluationException(Errors.WrongArguments);
          }
          MMatrix momega = new MMatrix(false, false, 1, minput.Cols);
          for (int j = 0, je = minput.Cols; j < je; j++) {
            momega[0, j] = minput[n-1, j];
          }
          return momega;
        } catch {
        }
      }
      return MItem.Create(new MItem[] { x, y }, Functions.Row, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Column counterpart of funcItemRow: column y of a matrix becomes a Rows-by-1 matrix, with the
    /// same catch-all fallback to a col node.
    /// </summary>
    static MItem funcItemCol(MItem x, MItem y) {
      if (x is MMatrix && y.IsDouble()) {
        try {
          double n1 = y.ToDouble();
          if (n1 != (int)n1) {
            throw new Exception();
          }
          int n = (int)n1;
          MMatrix minput = (MMatrix)x;
          if (minput.Cols < n || n < 1) {
            throw new EvaluationException(Errors.WrongArguments);
          }
          MMatrix momega = new MMatrix(false, false, minput.Rows, 1);
          for (int j = 0, je = minput.Rows; j < je; j++) {
            momega[j, 0] = minput[j, n-1];
          }
          return momega;
        } catch {
        }
      }
      return MItem.Create(new MItem[] { x, y }, Functions.Col, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// The Mat layout that funcItemMatrix builds holds the elements followed by two dimension
    /// entries, hence the subtraction of 2; a 2-by-3 matrix gives 6.
    /// </summary>
    static MItem funcItemLength(MItem x) {
      if (x is MMatrix) {
        return x.Items.Length-2d;
      } else {
        return MItem.Create(new MItem[] { x }, Functions.Length, TermType.Function, TermOrigin.Calculated, false, false);
      }
    }

    static MItem funcItemMatrix(MItem x, MItem y) {
      int n = 0, m = 0;
      double n1, m1;
      MItem[] mtr;
      int i, j;
      try {
        n1 = x.ToDouble();
        m1 = y.ToDouble();
        if (n1 < 1 || m1 < 1 || n1 != (int)n1 || m1 != (int)m1) {
          throw new Exception();
        }
        n = (int)n1;
        m = (int)m1;
      } catch {
        return MItem.Create(new MItem[] { x, y }, Functions.Matrix, TermType.Function, TermOrigin.Calculated, false, false);
      }
      // Row-major layout: element (i, j) sits at j + i*m, and the last two slots hold n and m. For
      // 2 by 3 the array has 8 slots, slots 0 to 5 are zeros, slot 6 is 2 and slot 7 is 3.
      mtr = new MItem[n*m+2];
      for (i = 0; i < n; i++) {
        for (j = 0; j < m; j++) {
          mtr[j + i*m] = Constants.Zero;
        }
      }
      mtr[n*m] = n;
      mtr[n*m + 1] = m;
      return MItem.Create(mtr, Functions.Mat, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// n-by-n identity in the same Mat layout, with 1.0 where i == j. A size that is not a whole
    /// number of at least 1 leaves an identity node.
    /// </summary>
    static MItem funcItemIdentity(MItem x) {
      int n = 0;
      double n1;
      MItem[] mtr;
      int i, j;
      try {
        n1 = x.ToDouble();
        if (n1 < 1 || n1 != (int)n1) {
          throw new Exception();
        }
        n = (int)n1;
      } catch {
        return MItem.Create(new MItem[] { x }, Functions.Identity, TermType.Function, TermOrigin.Calculated, false, false);
      }
      mtr = new MItem[n*n + 2];
      for (i = 0; i < n; i++) {
        for (j = 0; j < n; j++) {
          if (i == j) {
            mtr[j + i*n] = 1.0;
          } else {
            mtr[j + i*n] = Constants.Zero;
          }
        }
      }
      mtr[n*n] = n;
      mtr[n*n + 1] = n;
      return MItem.Create(mtr, Functions.Mat, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Square matrix with the entries of a column vector on its diagonal; any argument that is not
    /// a one-column matrix raises ArgumentMustBeVector. With one column, element (i, 0) is at index
    /// i of the row-major items, so x[i] reads the i-th entry.
    /// </summary>
    static MItem funcItemDiag(MItem x) {
      if (!(x is MMatrix) || ((MMatrix)x).Cols != 1) {
        throw new EvaluationException(Errors.ArgumentMustBeVector);
      }
      int n = ((MMatrix)x).Rows;
      MItem[] mtr = new MItem[n*n + 2];
      for (int i = 0; i < n; i++) {
        for (int j = 0; j < n; j++) {
          if (i == j) {
            // The entry is created first and then takes the sign of a negated vector, so each
            // diagonal value carries the vector's sign.
            mtr[j + i*n] = MItem.Create(x[i]);
            if (x.Negative) {
              mtr[j + i*n].Negative = !mtr[j + i*n].Negative;
            }
          } else {
            mtr[j + i*n] = Constants.Zero;
          }
        }
      }
      mtr[n*n] = n;
      mtr[n*n + 1] = n;
      return MItem.Create(mtr, Functions.Mat, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Stacks matrices vertically. Every argument must be a matrix with the first matrix's column
    /// count, and the row counts add up: a 2-by-3 and a 1-by-3 matrix give a 3-by-3 result.
    /// </summary>
    static MItem funcItemStack(MItem[] items) {
      if (items[0] is MMatrix) {
        MMatrix mres = (MMatrix)items[0];
        MMatrix[] marr = new MMatrix[items.Length - 1];
        int rowsc = mres.Rows;
        for (int k = 1, kk = 0; k < items.Length; k++, kk++) {
          if (!(items[k] is MMatrix)) {
            throw new EvaluationException(Errors.NumberOfRowsOrColumnsDoNotMatch);
          }
          marr[kk] = (MMatrix)items[k];
          if (mres.Cols != marr[kk].Cols) {
            throw new EvaluationException(Errors.NumberOfRowsOrColumnsDoNotMatch);
          }
          rowsc += marr[kk].Rows;
        }
        MMatrix mr = new MMatrix(false, false, rowsc, mres.Cols);
        int i, j;
        // When this loop ends, i equals the first matrix's row count. The next loop keeps
        // advancing i, so each following matrix lands directly below the previous one.
        for (i = 0; i < mres.Rows; i++) {
          for (j = 0; j < mres.Cols; j++) {
            mr[i, j] = MItem.Create(mres[i, j]);
            // The result has no negative flag of its own, so each element takes the sign of the
            // matrix it came from.
            if (mres.Negative) {
              mr[i, j].Negative = !mr[i, j].Negative;
            }
          }
        }
        int l;
        for (l = 0; l < marr.Length; l++) {
          for (j = 0; j < marr[l].Rows; j++) {
            for (int k = 0; k < marr[l].Cols; k++) {
              mr[i, k] = MItem.Create(marr[l][j, k]);
              if (marr[l].Negative) {
                mr[i, k].Negative = !mr[i, k].Negative;
              }
            }
            i++;
          }
        }
        return mr;
      }
      // Without a leading matrix, the arguments become a column vector with one argument per row.
      // A Sys first argument, or a matrix anywhere in the list, is rejected as a size mismatch.
      if (items[0].Type == TermType.Function && items[0].Text == Functions.Sys) {
        throw new EvaluationException(Errors.NumberOfRowsOrColumnsDoNotMatch);
      }
      MMatrix mtr = new MMatrix(false, false, items.Length, 1);
      for (int i = 0; i < items.Length; i++) {
        if (items[i] is MMatrix) {
          throw new EvaluationException(Errors.NumberOfRowsOrColumnsDoNotMatch);
        }
        mtr[i, 0] = items[i];
      }
      return mtr;
    }
    
    /// <summary>
    /// Horizontal counterpart of funcItemStack. Matrices must share the row count and their columns
    /// are appended left to right, so a 2-by-2 and a 2-by-1 matrix give 2 by 3; plain items become
    /// a row vector.
    /// </summary>
    static MItem funcItemAugment(MItem[] items) {
      if (items[0] is MMatrix) {
        MMatrix mres = (MMatrix)items[0];
        MMatrix[] marr = new MMatrix[items.Length - 1];
        int colsc = mres.Cols;
        for (int k = 1, kk = 0; k < items.Length; k++, kk++) {
          if (!(items[k] is MMatrix)) {
            throw new EvaluationException(Errors.NumberOfRowsOrColumnsDoNotMatch);
          }
          marr[kk] = (MMatrix)items[k];
          if (mres.Rows != marr[kk].Rows) {
            throw new EvaluationException(Errors.NumberOfRowsOrColumnsDoNotMatch);
          }
          colsc += marr[kk].Cols;
        }
        MMatrix mr = new MMatrix(false, false, mres.Rows, colsc);
        int i, j;
        // Here j carries on past the first matrix's columns and advances once for each copied
        // column of every following matrix.
        for (j = 0; j < mres.Cols; j++) {
          for (i = 0; i < mres.Rows; i++) {
            mr[i, j] = MItem.Create(mres[i, j]);
            if (mres.Negative) {
              mr[i, j].Negative = !mr[i, j].Negative;
            }
          }
        }
        int l;
        for (l = 0; l < marr.Length; l++) {
          for (i = 0; i < marr[l].Cols; i++) {
            for (int k = 0; k < marr[l].Rows; k++) {
              mr[k, j] = MItem.Create(marr[l][k, i]);
              if (marr[l].Negative) {
                mr[k, j].Negative = !mr[k, j].Negative;
              }
            }
            j++;
          }
        }
        return mr;
      }
      if (items[0].Type == TermType.Function && items[0].Text == Functions.Sys) {
        throw new EvaluationException(Errors.NumberOfRowsOrColumnsDoNotMatch);
      }
      MMatrix mtr = new MMatrix(false, false, 1, items.Length);
      for (int i = 0; i < items.Length; i++) {
        if (items[i] is MMatrix) {
          throw new EvaluationException(Errors.NumberOfRowsOrColumnsDoNotMatch);
        }
        mtr[0, i] = items[i];
      }
      return mtr;
    }
    
    /// <summary>
    /// Block i1..i2 by j1..j2, all 1-based and inclusive. The local names do not follow the
    /// parameters: ix and jx are the first and last rows, and iix and jjx the first and last
    /// columns, each made 0-based.
    /// </summary>
    static MItem funcItemSubmatrix(MItem x, MItem i1, MItem i2, MItem j1, MItem j2) {
      int ix, jx, iix, jjx, i, j, k;
      MMatrix minput, momega;
      if (x is MMatrix && i1.IsDouble() && i2.IsDouble() && j1.IsDouble() && j2.IsDouble()) {
        // The int cast truncates, so an index of 2.9 selects row 2.
        ix = (int)i1.ToDouble()-1;
        jx = (int)i2.ToDouble()-1;
        iix = (int)j1.ToDouble()-1;
        jjx = (int)j2.ToDouble()-1;
        minput = (MMatrix)x;
        // Every bound must lie inside the matrix and neither range may run backwards, else
        // WrongArguments is raised. submatrix(M; 2; 3; 1; 2) on a 3-by-3 M yields its 2-by-2
        // lower-left block.
        if (minput.Rows <= ix || ix < 0 || minput.Cols <= iix || iix < 0 ||
          minput.Rows <= jx || jx < 0 || minput.Cols <= jjx || jjx < 0 ||
          ix > jx || iix > jjx) {
          throw new EvaluationException(Errors.WrongArguments);
        }
        momega = new MMatrix(false, false, jx - ix + 1, jjx - iix + 1);
        for (i = ix, k = 0; k < momega.Rows; k++) {
          j = iix;
          for (int l = 0; l < momega.Cols; l++) {
            momega[k, l] = minput[i, j];
            j++;
          }
          i++;
        }
        return momega;
      }
      return MItem.Create(new MItem[] { x, i1, i2, j1, j2 }, Functions.Submatrix, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Splits an expression into numerator and denominator lists. Each part is 1 when its list is
    /// empty, the single item when there is one, and a product node when there are several. The
    /// sign of x goes onto the numerator, so -(a/b) gives [-a; b].
    /// </summary>
    static MItem funcItemFraction(MItem x) {
      List<MItem> numerator = x.GetNumeratorList();
      List<MItem> denumerator = x.GetDenumeratorList();
      MItem num;
      if (numerator.Count == 0) {
        num = 1d;
      } else if (numerator.Count == 1) {
        num = numerator[0];
      } else {
        num = new MItem(numerator.ToArray(), Operators.Multiplication, TermType.Operator, TermOrigin.Calculated, false, false);
      }
      MItem den;
      if (denumerator.Count == 0) {
        den = 1d;
      } else if (denumerator.Count == 1) {
        den = denumerator[0];
      } else {
        den = new MItem(denumerator.ToArray(), Operators.Multiplication, TermType.Operator, TermOrigin.Calculated, false, false);
      }
      if (x.Negative) {
        num.Negative = !num.Negative;
      }
      // The two parts are followed by the dimension entries 2 and 1, the 2-by-1 Mat layout that
      // funcItemMatrix uses.
      return MItem.Create(new MItem[] { num, den, 2d, 1 }, Functions.Mat, TermType.Function, TermOrigin.Calculated, false, false);
    }

    /// <summary>
    /// Compares two expressions
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    static bool isNeedSwitch(MItem x, MItem y) {
      // Two operands swap only to move a Suggested operand after a non-Suggested one.
      if (x.Type == y.Type && x.Type == TermType.Operand) {
        if (x.Origin == TermOrigin.Suggested && y.Origin != TermOrigin.Suggested) {
          return true;
        }
        return false;
      }
      // Mat nodes never move relative to their neighbour. Everything else is ordered by its
      // TermType value, and the greater value goes later.
      if (x.Type == TermType.Function && x.Text == Functions.Mat || y.Type == TermType.Function && y.Text == Functions.Mat) {
        return false;
      }
      return x.Type > y.Type;
    }

    /// <summary>
    /// Performs expression sorting
    /// </summary>
    /// <param name="items"></param>
    static void SortItem(MItem[] items) {
      // In-place bubble sort that swaps neighbours only when isNeedSwitch asks. Items it treats as
      // equal keep their relative order, and the caller's array is reordered.
      for (int j = items.Length - 1; j > 0; j--) {
        for (int i = 0; i < j; i++) {
          if (isNeedSwitch(items[i], items[i+1])) {
            MItem temp = items[i+1];
            items[i+1] = items[i];
            items[i] = temp;
          }
        }
      }
    }

    /// <summary>
    /// Performs expression sorting
    /// </summary>
    /// <param name="items"></param>
    static void SortItem(List<MItem> items) {
      // List form of the same sort.
      for (int j = items.Count - 1; j > 0; j--) {
        for (int i = 0; i < j; i++) {
          if (isNeedSwitch(items[i], items[i+1])) {
            MItem temp = items[i+1];
            items[i+1] = items[i];
            items[i] = temp;
          }
        }
      }
    }

    /// <summary>
    /// Performs addition of two arguments
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    static MItem Uniting(MItem x, MItem y) {
      // The special sums below are recognised only when both terms have the same sign.
      if (x.Negative == y.Negative) {
        // sin^2 u + cos^2 u, in either order, becomes 1, or -1 when both terms are negative. Both
        // exponents must have the literal text "2", and the two arguments must be equal by
        // MathEqual.
        if (x.Text == Operators.Exponentiation && y.Text == Operators.Exponentiation && x.Items.Length == 2 && y.Items.Length == 2 && x.Items[1].Text == "2" && y.Items[1].Text == "2" &&
              x.Items[0].Items.Length == 1 && y.Items[0].Items.Length == 1) {
          if (((x.Items[0].Text == Functions.Sin && y.Items[0].Text == Functions.Cos) ||
                (x.Items[0].Text == Functions.Cos && y.Items[0].Text == Functions.Sin)) &&
                x.Items[0].Items[0].MathEqual(y.Items[0].Items[0])) {
            return x.Negative ? -1 : 1;
          }
        }
        if (x.Items.Length == 1 && y.Items.Length == 1) {
          // arcsin u + arccos u and arctg u + arcctg u become HalfTurn/2, negated when both terms
          // are negative.
          if (((x.Text == Functions.Arcsin && y.Text == Functions.Arccos) ||
              (x.Text == Functions.Arccos && y.Text == Functions.Arcsin) ||
              (x.Text == Functions.Arctg && y.Text == Functions.Arcctg) ||
              (x.Text == Functions.Arcctg && y.Text == Functions.Arctg)) &&
              x.Items[0].MathEqual(y.Items[0])) {
              if (!x.Negative) {
                return HalfTurn/2d;
              } else {
                return -HalfTurn/2d;
              }
            }
        }
      }
      // Any other pair goes through the + operator, and sumItemBody treats a result that is still
      // a sum node as no merge.
      return x + y;
    }

    /// <summary>
    /// Performs full processing of the addition operation
    /// </summary>
    /// <param name="item"></param>
    /// <param name="store"></param>
    /// <returns></returns>
    static MItem sumItemBody(MItem item, ActionContext store) {
      // Terms are sorted and then evaluated in place, so item.Items is rewritten during the call.
      SortItem(item.Items);
      MItem Result = null;
      for (int i = 0; i < item.Items.Length; i++) {
        item[i] = AtomEvaluation(item[i], store);
      }
      // Greedy merge: term i is tried against each later term. Whenever Uniting returns something
      // other than a sum, the merged value replaces mi and term j is removed, so j is not
      // advanced. For the terms sin(u)^2, a and cos(u)^2, the two squares merge to 1 whatever
      // their positions.
      for (int i = 0; i < item.Items.Length; i++) {
        MItem mi = item[i];
        for (int j = i + 1; j < item.Items.Length; ) {
          MItem temp = Uniting(mi, item[j]);
          if (temp.Text != Operators.Composition) {
            mi = temp;
            item.Items = MItem.ItemsRemoveAt(item.Items, j);
          } else {
            j++;
          }
        }
        // The (object) cast compares the reference with null without going through MItem's ==
        // operator. With no terms, the result stays null.
        if ((object)Result == null) {
          Result = mi;
        } else {
          Result += mi;
        }
      }
      return Result;
    }

    /// <summary>
    /// Performs full processing of the multiplication function 
    /// </summary>
    /// <param name="item"></param>
    /// <param name="store"></param>
    /// <returns></returns>
    static MItem mulItemBody(MItem item, ActionContext store) {
      // A literal zero factor that is not inverted makes the whole product zero before anything is
      // evaluated; an inverted zero does not end the product.
      foreach (MItem mi in item.Items) {
        if (mi.Text == Constants.ZeroStr && !mi.Inverse) {
          return Constants.Zero;
        }
      }
      List<MItem> list = new List<MItem>();
      int j;
      MItem temp;
      for (int i = 0; i < item.Items.Length; i++) {
        // Each factor is evaluated, and a factor that evaluates to a product is flattened into the
        // list. Its sign moves onto its first factor and its inverse flag is toggled on every
        // factor, so 1/(a*b) contributes 1/a and 1/b; this writes into the nested product's items.
        temp = AtomEvaluation(item.Items[i], store);
        if (temp.Text == Operators.Multiplication) {
          temp.Items[0].Negative = temp.Negative ? !temp.Items[0].Negative : temp.Items[0].Negative;
          for (j = 0; j < temp.Items.Length; j++) {
            temp.Items[j].Inverse = temp.Inverse ? !temp.Items[j].Inverse : temp.Items[j].Inverse;
            list.Add(temp.Items[j]);
          }
        } else {
          // A factor that only becomes zero after evaluation also ends the product.
          if (temp.Text == Constants.ZeroStr && !temp.Inverse) {
            return Constants.Zero;
          }
          list.Add(temp);
        }
      }
      SortItem(list);
      MItem rItem = null;
      // Same greedy merge as in sumItemBody, using *. When a pair's product comes back as
      // something other than a product node, it replaces the running factor and its partner is
      // dropped.
      for (int i = 0; i < list.Count; i++) {
        MItem merged = list[i];
        for (j = i + 1; j < list.Count; ) {
          temp = merged * list[j];
          if (temp.Text != Operators.Multiplication) {
            merged = temp;
            list.RemoveAt(j);
          } else {
            j++;
          }
        }
        if ((object)rItem == null) {
          rItem = merged;
        } else {
          rItem *= merged;
        }
      }
      // A product node left after merging is sorted once more.
      if (rItem.Text == Operators.Multiplication) {
        SortItem(rItem.Items);
      }
      return rItem;
    }

    /// <summary>
    /// Performs full processing of the factorial function 
    /// </summary>
    /// <param name="item"></param>
    /// <param name="store"></param>
    /// <returns></returns>
    static MItem factorialItemBody(MItem item, ActionContext store) {
      // The argument is evaluated first. A number is truncated by the long cast, so 4.7 computes
      // 4! = 24; -1 or less raises FactorialNotDefined. 0 and 1 give 1 because the loop starts at
      // 2, and the product is accumulated in a double, so 5 gives 2*3*4*5 = 120.
      MItem argument = AtomEvaluation(item[0], store);
      if (argument.IsDouble()) {
        double res = 1d;
        long i = (long)argument.ToDouble();
        if (i <= -1d) {
          throw new EvaluationException(Errors.FactorialNotDefined);
        }
        for (int j = 2; j <= i; j++) {
          res *= j;
        }
        return new MItem(MathMethods.LongNumberSystem(res));
      } else if (argument.ContainsVariable()) {
        MItem[] items = new MItem[] { argument };
        return new MItem(items, Operators.Factorial, TermType.Operator, TermOrigin.Numeric, false, false);
      } else {
        throw new EvaluationException(Errors.FactorialNotDefined);
      }
    }

    /// <summary>
    /// Operation evaluation
    /// </summary>
    /// <param name="item"></param>
    /// <param name="store"></param>
    /// <returns></returns>
    static MItem operationItemBody(MItem item, ActionContext store) {
      MItem Result = null;
      // Dispatch on the operator text; each branch evaluates its own operands.
      switch (item.Text) {
          case Operators.Composition:
            Result = sumItemBody(item, store);
            break;
          case Operators.Multiplication:
            Result = mulItemBody(item, store);
            break;
          case Operators.Exponentiation:
            // Both sides are evaluated and combined with ^. A result that is no longer a power
            // node is evaluated once more so that what the operator produced can fold further.
            Result = AtomEvaluation(item[0], store) ^ AtomEvaluation(item[1], store);
            if (Result.Type != TermType.Operator || Result.Text != Operators.Exponentiation) {
              Result = AtomEvaluation(Result, store);
            }
            break;
          case Operators.Factorial:
            Result = factorialItemBody(item, store);
            break;
          case Operators.VectorMultiplication:
            // The vector product needs both sides to evaluate to matrices, and
            // MMatrix.VMultiplication does the work.
            MItem left = AtomEvaluation(item[0], store);
            MItem right = AtomEvaluation(item[1], store);
            if (left is MMatrix && right is MMatrix) {
              Result = ((MMatrix)left).VMultiplication((MMatrix)right);
            } else {
              throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
            }
            break;
          case Operators.BooleanEqual:
            // Comparisons evaluate both sides in place and yield Constants.One for true and
            // Constants.Zero for false. Equality also compares string literals, operands whose
            // text starts and ends with Symbols.StringChar, by exact text.
            item[0] = AtomEvaluation(item[0], store);
            item[1] = AtomEvaluation(item[1], store);
            if (item[0].IsDouble() && item[1].IsDouble()) {
              if (item[0] == item[1]) {
                Result = Constants.One;
              } else {
                Result = Constants.Zero;
              }
            } else if (item[0].Type == TermType.Operand && item[1].Type == TermType.Operand &&
              item[0].Text.StartsWith(Symbols.StringChar) && item[0].Text.EndsWith(Symbols.StringChar) &&
              item[1].Text.StartsWith(Symbols.StringChar) && item[1].Text.EndsWith(Symbols.StringChar)) {
              if (item[0].Text == item[1].Text) {
                Result = Constants.One;
              } else {
                Result = Constants.Zero;
              }
            } else {
              // Operands that cannot be compared leave the comparison as a node without its sign
              // and inverse flags, which the end of the method reapplies.
              Result = item.GetItemWithOptions(true, true);
            }
            break;
          case Operators.BooleanNotEqual:
            item[0] = AtomEvaluation(item[0], store);
            item[1] = AtomEvaluation(item[1], store);
            if (item[0].IsDouble() && item[1].IsDouble()) {
              if (item[0] == item[1]) {
                Result = Constants.Zero;
              }else {
                Result = Constants.One;
              }
            } else if (item[0].Type == TermType.Operand && item[1].Type == TermType.Operand &&
              item[0].Text.StartsWith(Symbols.StringChar) && item[0].Text.EndsWith(Symbols.StringChar) &&
              item[1].Text.StartsWith(Symbols.StringChar) && item[1].Text.EndsWith(Symbols.StringChar)) {
              if (item[0].Text == item[1].Text) {
                Result = Constants.Zero;
              } else {
                Result = Constants.One;
              }
            } else {
              Result = item.GetItemWithOptions(true, true);
            }
            break;
          case Operators.BooleanLessOrEqual:
            item[0] = AtomEvaluation(item[0], store);
            item[1] = AtomEvaluation(item[1], store);
            if (item[0].IsDouble() && item[1].IsDouble()) {
              if (item[0].ToDouble() <= item[1].ToDouble()) {
                Result = Constants.One;
              } else {
                Result = Constants.Zero;
              }
            } else {
              Result = item.GetItemWithOptions(true, true);
            }
            break;
          case Operators.BooleanLess:
            item[0] = AtomEvaluation(item[0], store);
            item[1] = AtomEvaluation(item[1], store);
            if (item[0].IsDouble() && item[1].IsDouble()) {
              if (item[0].ToDouble() < item[1].ToDouble()) {
                Result = Constants.One;
              } else {
                Result = Constants.Zero;
              }
            } else {
              Result = item.GetItemWithOptions(true, true);
            }
            break;
          case Operators.BooleanMoreOrEqual:
            item[0] = AtomEvaluation(item[0], store);
            item[1] = AtomEvaluation(item[1], store);
            if (item[0].IsDouble() && item[1].IsDouble()) {
              if (item[0].ToDouble() >= item[1].ToDouble()) {
                Result = Constants.One;
              } else {
                Result = Constants.Zero;
              }
            } else {
              Result = item.GetItemWithOptions(true, true);
            }
            break;
          case Operators.BooleanMore:
            item[0] = AtomEvaluation(item[0], store);
            item[1] = AtomEvaluation(item[1], store);
            if (item[0].IsDouble() && item[1].IsDouble()) {
              if (item[0].ToDouble() > item[1].ToDouble()) {
                Result = Constants.One;
              } else {
                Result = Constants.Zero;
              }
            } else {
              Result = item.GetItemWithOptions(true, true);
            }
            break;
          default:
            // Other operators evaluate their operands in place and otherwise keep the node.
            for (int i = 0; i < item.Items.Length; i++) {
              item[i] = AtomEvaluation(item[i], store);
            }
            Result = item.GetItemWithOptions(true, true);
            break;
        }
        // The branches above worked without the item's own flags. Its inverse flag is now toggled
        // onto the result, and its sign is applied by negation.
        Result = MItem.Create(Result);
        Result.Inverse = item.Inverse ? !Result.Inverse : Result.Inverse;
        if (item.Negative) {
          Result = -Result;
        }
        return Result;
    }

    /// <summary>
    /// Function evaluation
    /// </summary>
    /// <param name="item"></param>
    /// <param name="store"></param>
    /// <returns></returns>
    static MItem funcItemBody(MItem item, ActionContext store) {
      MItem Result;
      // Dispatch on function name and argument count; a known name with an unlisted count falls
      // through to the generic branch at the end. Arguments are evaluated before each helper runs.
      if (item.Text == Functions.Ln && item.Items.Length == 1) {
        Result = funcItemLn(AtomEvaluation(item[0], store));
      } else if (item.Text == Functions.Lg && item.Items.Length == 1) {
        Result = funcItemLg(AtomEvaluation(item[0], store));
      } else if (item.Text == Functions.Log && item.Items.Length == 2) {
        Result = funcItemLog(AtomEvaluation(item[0], store), AtomEvaluation(item[1], store));
      } else if (item.Text == Functions.Abs && item.Items.Length == 1) {
        Result = funcItemAbs(AtomEvaluation(item[0], store));
      } else if (item.Text == Functions.Mod && item.Items.Length == 2) {
        Result = funcItemMod(AtomEvaluation(item[0], store), AtomEvaluation(item[1], store));
      } else if (item.Text == Functions.Trunc && item.Items.Length == 1) {
        Result = funcItemTrunc(AtomEvaluation(item[0], store));
      } else if (item.Text == Functions.Round && item.Items.Length == 2) {
        Result = funcItemRound(AtomEvaluation(item[0], store), AtomEvaluation(item[1], store));
      } else if (item.Text == Functions.Sin && item.Items.Length == 1) {
        Result = funcItemSin(AtomEvaluation(item[0], store));
      } else if (item.Text == Functions.Cos && item.Items.Length == 1) {
        Result = funcItemCos(AtomEvaluation(item[0], store));
      } else if (item.Text == Functions.Sec && item.Items.Length == 1) {
        // sec and cosec are built as 1/cos and 1/sin, without the exact-value tables used for sin
        // and cos.
        Result = 1 / cosItem(AtomEvaluation(item[0], store));
      } else if (item.Text == Functions.Cosec && item.Items.Length == 1) {
        Result = 1 / sinItem(AtomEvaluation(item[0], store));
      } else if (item.Text == Functions.Tg && item.Items.Length == 1) {
        Result = funcItemTan(AtomEvaluation(item[0], store));
      } else if (item.Text == Functions.Ctg && item.Items.Length == 1) {
        Result = funcItemCtg(AtomEvaluation(item[0], store));
      } else if (item.Text == Functions.Arcsin && item.Items.Length == 1) {
        // Inverse trigonometric functions go through the table-driven ByFormulae helpers. arcsec
        // and arccosec also receive store because they evaluate reciprocals.
        Result = funcItemArcsinByFormulae(AtomEvaluation(item[0], store));
      } else if (item.Text == Functions.Arccos && item.Items.Length == 1) {
        Result = funcItemArccosByFormulae(AtomEvaluation(item[0], store));
      } else if (item.Text == Functions.Arcsec && item.Items.Length == 1) {
        Result = funcItemArcsecByFormulae(AtomEvaluation(item[0], store), store);
      } else if (item.Text == Functions.Arccosec && item.Items.Length == 1) {
        Result = funcItemArccosecByFormulae(AtomEvaluation(item[0], store), store);
      } else if (item.Text == Functions.Arctg && item.Items.Length == 1) {
        Result = funcItemArctgByFormulae(AtomEvaluation(item[0], store));
      } else if (item.Text == Functions.Arcctg && item.Items.Length == 1) {
        Result = funcItemArcctgByFormulae(AtomEvaluation(item[0], store));
      } else if (item.Text == Functions.Numden && item.Items.Length == 1) {
        Result = funcItemFraction(AtomEvaluation(item[0], store));
      } else if (item.Text == Functions.El && item.Items.Length == 2) {
        // When the first argument is already a matrix, the element is picked without evaluating
        // the matrix and then evaluated alone. Otherwise the whole first argument is evaluated
        // first.
        MItem index = AtomEvaluation(item[1], store);
        if (item[0] is MMatrix && index.IsDouble()) {
          Result = AtomEvaluation(funcItemEl(item[0], index), store);
        } else {
          Result = funcItemEl(AtomEvaluation(item[0], store), index);
        }
      } else if (item.Text == Functions.El && item.Items.Length == 3) {
        MItem row = AtomEvaluation(item[1], store);
        MItem col = AtomEvaluation(item[2], store);
        if (item[0] is MMatrix && row.IsDouble() && col.IsDouble()) {
          Result = AtomEvaluation(funcItemEl(item[0], row, col), store);
        } else {
          Result = funcItemEl(AtomEvaluation(item[0], store), row, col);
        }
      } else if (item.Text == Functions.Matrix && item.Items.Length == 2) {
        Result = funcItemMatrix(AtomEvaluation(item[0], store), AtomEvaluation(item[1], store));
      } else if (item.Text == Functions.Identity && item.Items.Length == 1) {
        Result = funcItemIdentity(AtomEvaluation(item[0], store));
      } else if (item.Text == Functions.Diag && item.Items.Length == 1) {
        Result = funcItemDiag(AtomEvaluation(item[0], store));
      } else if (item.Text == Functions.Rows && item.Items.Length == 1) {
        // A literal matrix argument is measured directly, without evaluation.
        if (item[0] is MMatrix) {
          Result = ((MMatrix)item[0]).Rows;
        } else {
          Result = funcItemRows(AtomEvaluation(item[0], store));
        }
      } else if (item.Text == Functions.Cols && item.Items.Length == 1) {
        if (item[0] is MMatrix) {
          Result = ((MMatrix)item[0]).Cols;
        } else {
          Result = funcItemCols(AtomEvaluation(item[0], store));
        }
      } else if (item.Text == Functions.Row && item.Items.Length == 2) {
        Result = funcItemRow(AtomEvaluation(item[0], store), AtomEvaluation(item[1], store));
      } else if (item.Text == Functions.Col && item.Items.Length == 2) {
        Result = funcItemCol(AtomEvaluation(item[0], store), AtomEvaluation(item[1], store));
      } else if (item.Text == Functions.Length && item.Items.Length == 1) {
        if (item[0] is MMatrix) {
          Result = item[0].Items.Length - 2;
        } else {
          Result = funcItemLength(AtomEvaluation(item[0], store));
        }
      } else if (item.Text == Functions.Invert && item.Items.Length == 1) {
        // invert(u) is Constants.One divided by the evaluated argument.
        Result = Constants.One / AtomEvaluation(item[0], store);
      } else if (item.Text == Functions.Submatrix && item.Items.Length == 5) {
        Result = funcItemSubmatrix(AtomEvaluation(item[0], store), AtomEvaluation(item[1], store), AtomEvaluation(item[2], store), AtomEvaluation(item[3], store), AtomEvaluation(item[4], store));
      } else if (item.Text == Functions.Stack) {
        // stack and augment accept any number of arguments, evaluated in place before they are
        // combined.
        for (int i = 0, ie = item.Items.Length; i < ie; i++) {
          item[i] = AtomEvaluation(item[i], store);
        }
        Result = funcItemStack(item.Items);
      } else if (item.Text == Functions.Augment) {
        for (int i = 0, ie = item.Items.Length; i < ie; i++) {
          item[i] = AtomEvaluation(item[i], store);
        }
        Result = funcItemAugment(item.Items);
      } else if (item.Text == Functions.Det && item.Items.Length == 1) {
        // det, rank, tr and transpose delegate to MMatrix when the argument evaluates to a matrix,
        // and otherwise stay as nodes of the same name.
        item[0] = AtomEvaluation(item[0], store);
        if (item[0] is MMatrix) {
          Result = ((MMatrix)item[0]).Determinant();
        } else {
          Result = MItem.Create(new MItem[] { item[0] }, item.Text, TermType.Function, TermOrigin.Calculated, false, false);
        }
      } else if (item.Text == Functions.Rank && item.Items.Length == 1) {
        item[0] = AtomEvaluation(item[0], store);
        if (item[0] is MMatrix) {
          Result = ((MMatrix)item[0]).Rank();
        } else {
          Result = MItem.Create(new MItem[] { item[0] }, item.Text, TermType.Function, TermOrigin.Calculated, false, false);
        }
      } else if (item.Text == Functions.Tr && item.Items.Length == 1) {
        item[0] = AtomEvaluation(item[0], store);
        if (item[0] is MMatrix) {
          Result = ((MMatrix)item[0]).Trace();
        } else {
          Result = MItem.Create(new MItem[] { item[0] }, item.Text, TermType.Function, TermOrigin.Calculated, false, false);
        }
      } else if (item.Text == Functions.Transpose && item.Items.Length == 1) {
        item[0] = AtomEvaluation(item[0], store);
        if (item[0] is MMatrix) {
          Result = ((MMatrix)item[0]).Transpose();
        } else {
          Result = MItem.Create(new MItem[] { item[0] }, item.Text, TermType.Function, TermOrigin.Calculated, false, false);
        }
      } else if (item.Text == Functions.Vminor && item.Items.Length == 3) {
        item[0] = AtomEvaluation(item[0], store);
        if (item[0] is MMatrix) {
          // The index arguments are evaluated and truncated to int before being passed to MMatrix.
          // The non-matrix branch rebuilds the node with the evaluated indices appended.
          Result = ((MMatrix)item[0]).VMinor((int)AtomEvaluation(item[1], store).ToDouble(), (int)AtomEvaluation(item[2], store).ToDouble());
        } else {
          Result = MItem.Create(new MItem[] { item[0] }, item.Text, TermType.Function, TermOrigin.Calculated, false, false);
          Result.Items = MItem.ItemsAddRange(Result.Items, new MItem[] { AtomEvaluation(item[1], store) });
          Result.Items = MItem.ItemsAddRange(Result.Items, new MItem[] { AtomEvaluation(item[2], store) });
        }
      } else if (item.Text == Functions.Minor && item.Items.Length == 3) {
        item[0] = AtomEvaluation(item[0], store);
        if (item[0] is MMatrix) {
          Result = ((MMatrix)item[0]).Minor((int)AtomEvaluation(item[1], store).ToDouble(), (int)AtomEvaluation(item[2], store).ToDouble());
        } else {
          Result = MItem.Create(new MItem[] { item[0] }, item.Text, TermType.Function, TermOrigin.Calculated, false, false);
          Result.Items = MItem.ItemsAddRange(Result.Items, new MItem[] { AtomEvaluation(item[1], store) });
          Result.Items = MItem.ItemsAddRange(Result.Items, new MItem[] { AtomEvaluation(item[2], store) });
        }
      } else if (item.Text == Functions.Alg && item.Items.Length == 3) {
        item[0] = AtomEvaluation(item[0], store);
        if (item[0] is MMatrix) {
          Result = ((MMatrix)item[0]).Cofactor((int)AtomEvaluation(item[1], store).ToDouble(), (int)AtomEvaluation(item[2], store).ToDouble());
        } else {
          Result = MItem.Create(new MItem[] { item[0] }, item.Text, TermType.Function, TermOrigin.Calculated, false, false);
          Result.Items = MItem.ItemsAddRange(Result.Items, new MItem[] { AtomEvaluation(item[1], store) });
          Result.Items = MItem.ItemsAddRange(Result.Items, new MItem[] { AtomEvaluation(item[2], store) });
        }
      } else if (item.Text == Functions.Mat && item.Items.Length >= 3) {
        // A Mat node, its elements followed by two dimension entries, is evaluated entry by entry
        // and then turned into an MMatrix.
        MItem[] items = new MItem[item.Items.Length];
        for (int i = 0, ie = items.Length; i < ie; i++) {
          items[i] = AtomEvaluation(item[i], store);
        }
        Result = new MMatrix(items, false, false);
      } else if (item.Text == Functions.If && item.Items.Length == 3) {
        // if evaluates only the chosen branch: a condition of One picks the second argument and
        // Zero the third. Any other condition keeps the if node with all three parts evaluated.
        MItem condition = AtomEvaluation(item[0], store);
        if (condition == Constants.One) {
          Result = AtomEvaluation(item[1], store);
        } else if (condition == Constants.Zero) {
          Result = AtomEvaluation(item[2], store);
        } else {
          Result = MItem.Create(new MItem[] { condition, AtomEvaluation(item[1], store), AtomEvaluation(item[2], store) }, item.Text, TermType.Function, TermOrigin.Calculated, false, false);
        }
      } else {
        // Any other function keeps its name with its arguments evaluated.
        Result = MItem.Create(new MItem[] { }, item.Text, TermType.Function, TermOrigin.Calculated, false, false);
        MItem[] args = new MItem[item.Items.Length];
        for (int i = 0, ie = item.Items.Length; i < ie; i++) {
          args[i] = AtomEvaluation(item[i], store);
        }
        Result.Items = args;
      }
      // The item's flags are reapplied the same way as in operationItemBody.
      Result = MItem.Create(Result);
      Result.Inverse = item.Inverse ? !Result.Inverse : Result.Inverse;
      if (item.Negative) {
        Result = -Result;
      }
      return Result;
    }

    static List<PluginInfo> symbolicEvaluationPlugins;

    /// <summary>
    /// Filled on first access with the entries of GlobalParams.Plugins that implement
    /// IPluginMathSymbolicEvaluation, then reused. Plugins added to GlobalParams.Plugins later are
    /// not picked up, while each plugin's Enabled flag is checked on every evaluation.
    /// </summary>
    private static IEnumerable<PluginInfo> SymbolicEvaluationPlugins {
      get {
        if (symbolicEvaluationPlugins == null) {
          symbolicEvaluationPlugins = new List<PluginInfo>(GlobalParams.Plugins.Count);
          foreach (PluginInfo pi in GlobalParams.Plugins) {
            if (pi.Plugin is IPluginMathSymbolicEvaluation) {
              symbolicEvaluationPlugins.Add(pi);
            }
          }
        }
        return symbolicEvaluationPlugins;
      }
    }

    /// <summary>
    /// Main symbolic evaluation function
    /// </summary>
    /// <param name="item"></param>
    /// <param name="store"></param>
    /// <returns></returns>
    internal static MItem AtomEvaluation(MItem item, ActionContext store) {
      MItem Result = null;
      bool handled = false;
      // The first enabled plugin whose SymbolicEvaluation returns true supplies the result, and
      // its Info is recorded on store as a dependence. Later plugins and the built-in evaluation
      // are then skipped.
      foreach (PluginInfo pi in SymbolicEvaluationPlugins) {
        if (pi.Enabled && ((IPluginMathSymbolicEvaluation)pi.Plugin).SymbolicEvaluation(item, ref Result)) {
          store.AddDependence(pi.Info);
          handled = true;
          break;
        }
      }
      if (handled) {
        return Result;
      }
      switch (item.Type) {
        case TermType.Operand:
          // Operands evaluate to themselves, except the empty placeholder, which raises
          // EmptyElements.
          if (item.Text == Symbols.EmptyOperand) {
            throw new EvaluationException(Errors.EmptyElements);
          }
          Result = item;
          break;
        case TermType.Operator:
          // An empty operator slot raises FunctionNotDefined.
          if (item.Text == Operators.EmptyOperator) {
            throw new EvaluationException(Errors.FunctionNotDefined);
          }
          Result = operationItemBody(item, store);
          break;
        case TermType.Function:
          Result = funcItemBody(item, store);
          break;
        // Name nodes are not evaluated here and raise InvalidOperationException.
        case TermType.Name:
          throw new InvalidOperationException();
        default: 
          throw new EvaluationException(Errors.CanNotCalculate);
      }
      if (GlobalParams.Debug) {
        GlobalParams.AppendToLog("Symbolic.Expression.AtomEvaluation " + item.Text + " => " + Result, "Symbolic.Expression.AtomEvaluation");
      }
      return Result;
    }

    /// <summary>
    /// Main symbolic evaluation function with simplification
    /// </summary>
    /// <param name="value"></param>
    /// <param name="store"></param>
    /// <returns></returns>
    public static MItem SimplifyEx(MItem value, ActionContext store) {
      if (GlobalParams.Debug) {
        GlobalParams.AppendToLog("Simplify in : " + value, "Symbolic.Expression.Simplify");
      }
      // Same pipeline as DifferentiateEx minus the differentiation step: prepare, decompose into
      // the basic rules' form, evaluate, then compose back.
      value = Expansion.Prepare(ref value);
      value = BasicRules.Decompose(value);
      value = AtomEvaluation(value, store);
      value = BasicRules.Compose(value);
      if (GlobalParams.Debug) {
        GlobalParams.AppendToLog("Simplify out : " + value, "Symbolic.Expression.Simplify");
      }
      return value;
    }

    /// <summary>
    /// Symbolic evaluation without the rules pass; BasicRules prepares its rules with it
    /// </summary>
    public static MItem Simplify(MItem value, ActionContext store) {
      value = Expansion.Prepare(ref value);
      return AtomEvaluation(value, store);
    }
    #endregion
  }
}
