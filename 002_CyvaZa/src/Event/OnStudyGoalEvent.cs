/*
 * Carries an integer Index together with a StudyGoalEntity; the constructor sets both once and
 * neither has a setter, though subclasses may override the virtual getters.
 */
using System;
using CyvaZa.entity;
namespace CyvaZa.Event
{
    public class OnStudyGoalEvent
    {
        public OnStudyGoalEvent(int index, StudyGoalEntity studyGoalEntity)
        {
            Index = index;
            StudyGoalEntity = studyGoalEntity;
        }

        public virtual int Index { get; }
        public virtual StudyGoalEntity StudyGoalEntity { get;}
    }
}
