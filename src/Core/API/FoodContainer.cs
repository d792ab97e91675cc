/*
 * Tracks a food count against a capacity that each subclass defines through GetMaximumCapacity.
 * AddFood checks fullness and then the remaining space, and it throws rather than partly filling
 * when the amount does not fit. RemoveFood reports a shortfall by returning false and leaves the
 * count unchanged.
 */
using System;

namespace Core.API
{
    public abstract class FoodContainer : IFoodContainer
    {
        int food;
        public string name;

        public abstract int GetMaximumCapacity(); //implemented by subclass

        public FoodContainer(string name)
        {
            this.name = name;
        }

        public bool IsFull()
        {
            if (food >= GetMaximumCapacity())
            {
                return true;
            }

            return false;
        }

        public bool IsEmpty()
        {
            if (food == 0)
            {
                return true;
            }

            return false;
        }

        public void Clear()
        {
            food = 0;
        }

        public void AddFood(int quantity)
        {
            // A full container rejects every call, even one with a zero or negative quantity.
            if (!IsFull())
            {
                // Space is the maximum minus the current food, so capacity 5 holding 3 leaves 2,
                // and adding 3 throws.
                int space = GetCurrentCapacity();
                if (space >= quantity)
                {
                    food += quantity;
                    // A negative quantity always passes the space check and lowers the count, so
                    // the count is clamped at zero.
                    if (food < 0)
                    {
                        food = 0;
                    }
                }
                else
                {
                    throw new System.Exception("Can't add this much food");
                }
            }
            else
            {
                throw new System.Exception("Container is full");
            }
        }

        public int GetFood()
        {
            return food;
        }

        public int GetCurrentCapacity()
        {
            return GetMaximumCapacity() - food;
        }

        public bool RemoveFood(int quantity)
        {
            if (food >= quantity)
            {
                food -= quantity;
                return true;
            }
            else
            {
                return false;
            }
        }

        public string GetName()
        {
            return this.name;
        }
    }
}
