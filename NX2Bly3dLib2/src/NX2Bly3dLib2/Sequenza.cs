/*
 * Turns one NX assembly sequence into a series of part and component snapshots appended to the
 * assembly's PLL list. The constructor first adds a snapshot holding the root occurrence plus
 * every component the sequence marks as preassembled, and assigns models to it. It then walks the
 * steps in order; each step starts from clones of the previous snapshot's root children and
 * changes them according to the step type. All NX calls go through the shared UF session from
 * NX2Bly_.
 */
using System;
using System.Collections.Generic;
using NXOpen;
using MileLin;

namespace NX2Bly3dLib2
{
	class Sequenza
	{
		Tag displayPart;
		static NXOpen.UF.UFSession nxus = NX2Bly_.nxus;
		Tag view;
		Tag explosion;
		Tag seq;
		Tag[] steps;
		int num_steps;
		NX2Bly_ nx2bly;

		public Sequenza(Tag seq_, NX2Bly_ nx2bly_, MileLin.AssemblyBly Assy)
		{
			displayPart = nxus.Part.AskDisplayPart();
			var Colls = Assy.PLL;
			List<MileLin.ParteBly> Nuovi;
			Nuovi = new List<MileLin.ParteBly>();
			// Nuovi is added to Colls before it is filled, so it is already the last entry when
			// the first step reads Colls[Colls.Count - 1].
			Colls.Add(Nuovi);
			seq = seq_;

			nxus.Assem.InitializeSequencing();
			nx2bly = nx2bly_;
            ParteBlyNX nuovaRoot = new ParteBlyNX(nxus.Assem.AskRootPartOcc(nxus.Part.AskDisplayPart()), false);
            Nuovi.Add(nuovaRoot);
            try
            {
                // If activation fails, the error is logged and the steps are still queried.
                nxus.Assem.ActivateSequence(seq);
            }
            catch(Exception ex)
            {
				MileLin.Macro.g_f_f("AskRootPartOcc " + ex.Message);
			}

            nxus.Assem.AskSteps(seq, out num_steps, out steps);
			// A sequence with no steps leaves only the preassembled snapshot in Colls.
			if (steps.Length == 0) return;

			double timeOfSequence;
			nxus.Assem.AskTimeOfSequence(seq, out timeOfSequence);
			MileLin.Macro.g_f_f("TIME=" + timeOfSequence);

			int partOccStateCount, stepType;
			Tag[] partOccs;

			Tag partOccTag = new Tag();
			// The cycle starts from tag 0 and yields 0 after the last component, which ends the
			// loop.
			do {
				nxus.Obj.CycleObjsInPart(displayPart, NXOpen.UF.UFConstants.UF_component_type, ref partOccTag);
								
				if (partOccTag == 0) break;
								
				bool isPreassembled;
				nxus.Assem.IsPreassembled(seq, partOccTag, out isPreassembled);
				if (isPreassembled)
				{
					// Parts are looked up by prototype, so each prototype gets one ParteBlyNX,
					// while every preassembled occurrence still gets its own component under the
					// root.
					ParteBlyNX partBly = NX2Bly_.TrovaParte(Nuovi, nxus.Assem.AskPrototypeOfOcc(partOccTag));
					if (partBly == null)
					{
						partBly = new ParteBlyNX(partOccTag, false);
						Nuovi.Add(partBly);
					}
										
					nuovaRoot.ChildrenBly.Add(new ComponenteBlyNX(partOccTag, 0));
				}
			}
			while (partOccTag != 0);
			
			nx2bly_.AssegnaModelli(Nuovi, false);

			int level = 1;
            nxus.Assem.MakeCurrentStep(steps[0]);
			foreach (Tag t in steps)			
			{
                nxus.Assem.MakeCurrentStep(t);
				
				Nuovi = new List<MileLin.ParteBly>();
                nuovaRoot = new ParteBlyNX(nxus.Assem.AskRootPartOcc(nxus.Part.AskDisplayPart()),false);
				Nuovi.Add(nuovaRoot);
				// Index 0 is the previous snapshot's root, because each snapshot adds its root
				// first.
				foreach(ComponenteBlyNX p in Colls[Colls.Count - 1][0].ChildrenBly)
				{
					nuovaRoot.ChildrenBly.Add((MileLin.ComponenteBly)p.Clone());
				}
				Colls.Add(Nuovi);

				try
				{
					nxus.Assem.AskTimeOfStep(t, out timeOfSequence);
                    nxus.Assem.AskStepType(t, out stepType);
                    MileLin.Macro.g_f_f("Time=" + timeOfSequence + "  Type=" + stepType);
                    nxus.Assem.AskPartOccurrenceOfStep(t, out partOccStateCount, out partOccs);
					explosion = 0;
					// Type 1 adds every occurrence of the step that is not yet a root child, with
					// explosion 0.
					if (stepType == 1)
					{
						foreach (Tag tt in partOccs)
						{
							ComponenteBly visibilitySwitchOff = NX2Bly_.TrovaComponente(nuovaRoot.ChildrenBly, (uint)tt);
							if (visibilitySwitchOff == null)
							{
								visibilitySwitchOff = new ComponenteBlyNX(tt, 0);
								nuovaRoot.ChildrenBly.Add((ComponenteBlyNX)visibilitySwitchOff);
							}
						}
					}
					else if (stepType == 2)
					{
                        foreach (Tag tt in partOccs)
                        {
                            ComponenteBly visibilitySwitchOff = NX2Bly_.TrovaComponente(nuovaRoot.ChildrenBly, (uint)tt);
                            
                        }
                    }
					else if(stepType == 4)
			        {
				        MileLin.Macro.g_f_f("TTTTTTTTTTTTTT  " + level);
	                    nxus.View.AskWorkView(out view);
                        nxus.Assem.AskViewExplosion(view, out explosion);
                        if (explosion != 0)
                        {
                            MileLin.Macro.g_f_f("BUUUUUUUUM  " + explosion);
                            foreach (Tag tt in partOccs)
                            {
                                ComponenteBly todel = NX2Bly_.TrovaComponente(nuovaRoot.ChildrenBly, (uint)tt);
                                if(todel != null) nuovaRoot.ChildrenBly.Remove(todel);
                                nuovaRoot.ChildrenBly.Add(new ComponenteBlyNX(tt, explosion));
						        MileLin.Macro.g_f_f("GGG  " + nuovaRoot.ChildrenBly[nuovaRoot.ChildrenBly.Count - 1].Mat[12]);
				            }
						}
					}
				}

				catch (System.Exception ex)
				{
					MileLin.Macro.g_f_f(ex.Message);
				}
			}
		}
	}
}
